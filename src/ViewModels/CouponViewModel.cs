/*
 * Keeps a collection of coupon content cards and a header name chosen by VIP status. Refresh
 * merges cards fetched through IAppboyPlatformDelegate into the one collection that bindings
 * observe, keeps a placeholder card in it whenever there is no real card, and then raises change
 * notices for the properties derived from it.
 */
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class CouponViewModel : MvvmHelpers.BaseViewModel
    {
        private ObservableCollection<AppboyCouponContentCard> _cards = new ObservableCollection<AppboyCouponContentCard>();
        private string _header;

        public CouponViewModel()
        {
            RefreshCommand = new Command(ExecuteRefreshCommand);
        }

        public ICommand RefreshCommand { get; }

        async void ExecuteRefreshCommand()
        {
            await Refresh(true);

            // Clearing IsRefreshing only after Refresh finishes keeps a bound refresh indicator
            // active for the whole fetch.
            IsRefreshing = false;
        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public async Task Refresh(bool invalidate = false)
        {
            var cards = await DependencyService.Get<IAppboyPlatformDelegate>().GetCouponContentCards(invalidate);

            // Merging never removes a real card: the placeholder goes only once real cards arrive,
            // and a fetched card is added only if its Id is new. For example an empty first fetch
            // leaves one placeholder (IsEmpty true); a later fetch of two cards clears it and adds
            // both.
            if (cards.Count > 0)
            {
                if(_cards.Any(x => x.IsPlaceholder))
                {
                    _cards.Clear();
                }
            }

            foreach (var card in cards)
            {
                // An impression is logged for each fetched card on every refresh, including cards
                // already in the collection.
                card.LogImpression(card.Id);

                if (!_cards.Any(x => x.Id == card.Id))
                {
                    _cards.Add(card);
                }
            }

            if (_cards.Count == 0)
            {
                _cards.Add(new AppboyCouponContentCard { IsPlaceholder = true });
            }

            OnPropertyChanged(nameof(LANTALIAHeader));
            OnPropertyChanged(nameof(IsEmpty));
            OnPropertyChanged(nameof(IsNotEmpty));
            OnPropertyChanged(nameof(Cards));
        }

        public bool IsEmpty
        {
            get
            {
                if (Cards.Count == 1 && Cards[0].IsPlaceholder)
                    return true;

                return false;
            }
        }

        public bool IsNotEmpty { get => !IsEmpty; }

        public ObservableCollection<AppboyCouponContentCard> Cards { get => _cards; }

        public string LANTALIAHeader
        {
            get
            {
                if (App.IsVIP == true)
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        // Called inside the getter, SetProperty takes this property's name, so
                        // PropertyChanged for the header fires again only when the chosen name
                        // changes.
                        SetProperty(ref _header, "ic_lantalia_vip_club_header");
                    }
                    else
                    {
                        SetProperty(ref _header, "VIPClub");
                    }
                }
                else
                {
                    SetProperty(ref _header, "LANTALIAHeader");
                }

                return _header;
            } 
        }
    }
}
