using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// The store locator's panel: the selected store, whether the panel is expanded, the
    /// favourite, and the suburb or postcode search.
    /// </summary>
    public class LocateViewModel : BaseViewModel
    {
        StorePublic _store;
        bool _expanded;
        string _currentFavourite;
        string _searchTerm;
        Action<double, double> _searchCallback;

        public ICommand SearchCommand { get; }

        public LocateViewModel()
        {
            SearchCommand = new Command(async () => await Search());
        }

        /// <summary>
        /// Looks the search term up and hands its first match's coordinates to the search
        /// callback; a place that cannot be found leaves everything as it is.
        /// </summary>
        async Task Search()
        {
            if (string.IsNullOrWhiteSpace(SearchTerm))
                return;

            try
            {
                var location = (await Geocoding.GetLocationsAsync(SearchTerm))?.FirstOrDefault();
                if (location != null)
                {
                    _searchCallback?.Invoke(location.Latitude, location.Longitude);
                }
            }
            catch (Exception)
            {
                // Geocoding unavailable: the map stays where it is.
            }
        }

        public void RegisterSearchCallback(Action<double, double> callback)
        {
            _searchCallback = callback;
        }

        /// <summary>
        /// Raised on each appearance, so a VIP change made since shows in the header.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(LANTALIAHeader));
        }

        /// <summary>
        /// Tells the service the member's favourite store; false when it could not be told.
        /// </summary>
        public async Task<bool> SetFavStore(string storeNumber)
        {
            try
            {
                var email = await SecureStorage.GetAsync(Constants.EMAIL);
                var hash = await SecureStorage.GetAsync(Constants.CURRENT_HASH);
                return await DependencyService.Get<IMDKLDataService>().SetFavouriteStore(email, hash, storeNumber);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public StorePublic Store
        {
            get => _store;
            set => SetProperty(ref _store, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(IsTappable));
                OnPropertyChanged(nameof(IsStoreHeaderVisibile));
                OnPropertyChanged(nameof(IsStoreDetailVisibile));
                OnPropertyChanged(nameof(FavIcon));
            });
        }

        public bool Expanded
        {
            get => _expanded;
            set => SetProperty(ref _expanded, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(IsSearchVisibile));
                OnPropertyChanged(nameof(IsStoreHeaderVisibile));
                OnPropertyChanged(nameof(IsStoreDetailVisibile));
                OnPropertyChanged(nameof(FlyoutText));
                OnPropertyChanged(nameof(HatIcon));
            });
        }

        public string CurrentFavourite
        {
            get => _currentFavourite;
            set => SetProperty(ref _currentFavourite, value, onChanged: () => OnPropertyChanged(nameof(FavIcon)));
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set => SetProperty(ref _searchTerm, value);
        }

        public string FavIcon => Store != null && !string.IsNullOrEmpty(CurrentFavourite) && Store.StoreNumber == CurrentFavourite ? "favStarSelected" : "favStar";

        /// <summary>
        /// The flyout handle shows once a store is selected.
        /// </summary>
        public bool IsTappable => Store != null;

        public string FlyoutText => Expanded ? "Hide store details" : "Show store details";

        public string HatIcon => Expanded ? "arrowDown" : "arrowUp";

        public bool IsStoreHeaderVisibile => !Expanded && Store != null;

        public bool IsSearchVisibile => !Expanded;

        public bool IsStoreDetailVisibile => Expanded && Store != null;

        public string LANTALIAHeader => App.IsVIP ? (Device.RuntimePlatform == "Android" ? "ic_lantalia_vip_club_header" : "VIPClub") : "LANTALIAHeader";
    }
}
