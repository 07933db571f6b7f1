/*
 * Supplies the scan page with a barcode, a greeting, a rewards figure, a wallet balance, and a
 * header and background that depend on VIP status. Refresh must run before the text properties
 * hold values. It reads each value from secure storage into fields, then raises change
 * notifications so bound views read them again. The header and background getters work out their
 * values from App.IsVIP each time they are read. TransactionCommand does nothing itself and only
 * invokes the action that RegisterLoaded last stored.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class ScanPageViewModel : BaseViewModel
    {
        string _barcode = null;
        bool _walletUsed = false;
        string _walletBalance = null;
        string _header = string.Empty;
        string _welcome = string.Empty;
        string _rewardsBalance = null;

        /// <summary>
        /// Holds a single callback; each RegisterLoaded call replaces the previous action, and
        /// while it is null the command does nothing.
        /// </summary>
        Action _transactionLoading;

        public ICommand TransactionCommand;

        public ScanPageViewModel()
        {
            TransactionCommand = new Command<ScanPageViewModel>(async (ScanPageViewModel) =>
            {
                if (_transactionLoading != null)
                {
                    _transactionLoading();
                }
            });
        }

        public void RegisterLoaded(Action loadingAction)
        {
            _transactionLoading = loadingAction;
        }

        public string Barcode => _barcode;

        public bool IsWalletBalanceUsed => _walletUsed;

        public async Task Refresh()
        {
            _barcode = await SecureStorage.GetAsync("Barcode");
            var storedPoints = await SecureStorage.GetAsync("POINTS");

            decimal points;
            if (decimal.TryParse(storedPoints, out points))
            {
                // Rewards are a tenth of the stored points, formatted with N, which gives two
                // decimals and the culture's group separators. For example, a stored "12345" gives
                // 1234.5, shown as "1,234.50" under an en-US culture. Missing or unparsable points
                // show "0.00".
                _rewardsBalance = String.Format("{0:N}", points * 0.10m);
            }
            else
            {
                _rewardsBalance = "0.00";
            }

            var wallet = await SecureStorage.GetAsync("WALLET");
            // Defaults to "0.00" so that every path which leaves the balance unused still has a
            // value to display.
            _walletBalance = "0.00";
            decimal bal;
            if (decimal.TryParse(wallet, out bal))
            {
                // A parsed balance of zero or less clears a flag set by an earlier refresh.
                if (bal > decimal.Zero)
                {
                    _walletUsed = true;
                    _walletBalance = String.Format("{0:N}", bal);
                }
                else
                {
                    _walletUsed = false;
                }
            }
            else
            {
                _walletUsed = false;
            }

            var fname = await SecureStorage.GetAsync("FirstName");
            // Hours run from 0 to 23, so 11:59 gives the morning greeting and anything from 12:00
            // on, evenings included, gives the afternoon one. A missing first name leaves just the
            // greeting and comma.
            if (DateTime.Now.Hour >= 12)
            {
                _welcome = "Good afternoon, " + fname;
            }
            else
            {
                _welcome = "Good morning, " + fname;
            }

            OnPropertyChanged("Welcome");
            OnPropertyChanged("IsWalletBalanceUsed");
            OnPropertyChanged("WalletBalance");
            OnPropertyChanged("Barcode");
            // LANTALIAHeader and PageBG are computed from App.IsVIP on each read, so raising them
            // here makes the view pick up a VIP change made since the last refresh.
            OnPropertyChanged("LANTALIAHeader");
            OnPropertyChanged("RewardsBalance");
            OnPropertyChanged("PageBG");
        }

        public string LANTALIAHeader
        {
            get 
            {
                if (App.IsVIP)
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        // SetProperty stores the chosen resource name and raises a change for this
                        // property only when the name differs from the previous read. Android and
                        // the other platforms use different names for the VIP header.
                        SetProperty(ref _header, "ic_lantalia_vip_club_header");
                    }
                    else {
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

        public bool IsVIP 
        {
            get 
            {
                return App.IsVIP;
            }
        }

        public string Welcome => _welcome;

        public Color PageBG 
        {
            get 
            {
                if (App.IsVIP)
                    return Color.FromRgb(212, 236, 230);

                return Color.White;
            }
        }

        public string RewardsBalance => _rewardsBalance;

        public string WalletBalance => _walletBalance;
    }
}
