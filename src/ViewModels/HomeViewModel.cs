using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// The Home tab: a greeting, the rewards-balance card, then the marketing content cards.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        // One rewards card for the page's life, so a balance update reaches it whichever Refresh
        // built the list.
        readonly AppboyContentCard _rewardsCard = new AppboyContentCard
        {
            IsRewardsBalanceCard = true,
            Title = "0.00",
            RewardCardHeight = 220,
            BGColor = System.Drawing.Color.FromArgb(168, 153, 104),
            TextGBColor = System.Drawing.Color.White
        };
        string _welcome = string.Empty;

        public ObservableCollection<AppboyContentCard> Cards { get; } = new ObservableCollection<AppboyContentCard>();

        public async Task Refresh()
        {
            var fname = await SecureStorage.GetAsync(Constants.FIRST_NAME);
            _welcome = (DateTime.Now.Hour >= 12 ? "Good afternoon, " : "Good morning, ") + fname;
            _rewardsCard.IsVIP = App.IsVIP;
            _rewardsCard.VIPNumber = await SecureStorage.GetAsync(Constants.VIP_NUMBER);

            // Rebuilt after the awaits in one step, so two overlapping refreshes cannot interleave.
            Cards.Clear();
            Cards.Add(_rewardsCard);
            foreach (var card in DependencyService.Get<IAppboyPlatformDelegate>().GetContentCards())
            {
                Cards.Add(card);
            }

            OnPropertyChanged(nameof(Welcome));
            OnPropertyChanged(nameof(LANTALIAHeader));
            OnPropertyChanged(nameof(PageBG));
        }

        /// <summary>
        /// Asks the service for the balance, stores it and shows it on the rewards card.
        /// </summary>
        public async Task BalanceUpdate()
        {
            var email = await SecureStorage.GetAsync(Constants.EMAIL);
            var hash = await SecureStorage.GetAsync(Constants.CURRENT_HASH);
            var balance = await DependencyService.Get<IMDKLDataService>().Balance(email, hash);
            await SecureStorage.SetAsync(Constants.POINTS, balance.Balance.ToString());
            await SecureStorage.SetAsync(Constants.WALLET, balance.Wallet.ToString());
            await UpdateBalanceValue();
        }

        /// <summary>
        /// Puts the stored points on the rewards card at 0.10 each, formatted as the Scan tab does.
        /// </summary>
        public async Task UpdateBalanceValue()
        {
            var stored = await SecureStorage.GetAsync(Constants.POINTS);
            _rewardsCard.Title = decimal.TryParse(stored, out var points) ? string.Format("{0:N}", points * 0.10m) : "0.00";
        }

        public string Welcome => _welcome;

        public string LANTALIAHeader => App.IsVIP ? (Device.RuntimePlatform == "Android" ? "ic_lantalia_vip_club_header" : "VIPClub") : "LANTALIAHeader";

        public Color PageBG => App.IsVIP ? Color.FromRgb(212, 236, 230) : Color.White;
    }
}
