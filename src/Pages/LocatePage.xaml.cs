/*
 * Shows stores on a map around the visible region, with a draggable panel holding the selected
 * store and actions for it (favourite, share, directions, call). Whenever the map's visible region
 * changes, the store data service is queried for that centre and radius, and each store that is
 * new and has coordinates becomes both a custom pin and a clickable map pin. The startLat,
 * startLng, startRadius and distanceCheckReset fields remember the last fetch and decide when a
 * region change is worth another fetch. The view model's search callback, the Locate button and
 * findMe all move the map, which feeds the same fetch path. Expand and Close animate the panel
 * between END_HEIGHT and a height derived from the display height.
 */
namespace DrareVia.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using DrareVia.CustomControls;
    using DrareVia.Services;
    using DrareVia.ViewModels;
    using DrareVia.Views.Custom;

    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;

    using Location = Xamarin.Essentials.Location;

    public partial class LocatePage : BasePage
    {
        /// <summary>
        /// Collapsed height of the draggable panel, which the tap and button handlers compare
        /// against the rendered height to decide whether to expand or close.
        /// </summary>
        private int END_HEIGHT = 200;

        private IMDKLDataService _dorrevio;

        /// <summary>
        /// Set after the first OnAppearing, so findMe runs on the first appearance only.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// Stores already pinned, keyed by StoreNumber; an empty dictionary also marks that the
        /// next fetched result should become the selected store.
        /// </summary>
        private Dictionary<string, Models.StorePublic> _pins = new Dictionary<string, Models.StorePublic>();

        private LocateViewModel _vm;

        /// <summary>
        /// Centre of the last fetch; it starts at 0,0 until the first fetch sets it.
        /// </summary>
        private double startLat;

        private double startLng;

        /// <summary>
        /// Radius in kilometres of the last fetch; it starts at 0, so the first visible region
        /// always differs after rounding and triggers a fetch.
        /// </summary>
        private double startRadius;

        /// <summary>
        /// When true, the next region change fetches no matter how little the map moved; it is
        /// cleared once a fetch starts.
        /// </summary>
        private bool distanceCheckReset;

        /// <summary>
        /// Length of the panel animation in milliseconds.
        /// </summary>
        private uint EXTENSION_AMOUNT = 480;

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, so this one runs only
        /// when a bool is passed explicitly.
        /// </summary>
        public LocatePage(bool usedForSignup = false)
        {
            this.InitializeComponent();

            // In signup mode the toolbar is replaced by a single Close item that pops the modal
            // stack, so the page is expected to be pushed modally there.
            if (usedForSignup)
            {
                this.ToolbarItems.Clear();

                var tb = new ToolbarItem { Text = "Close" };

                tb.Clicked += this.Tb_Clicked;

                this.ToolbarItems.Add(tb);
            }

            this.map.CustomPins = new List<CustomPin>();

            // The remaining setup calls members on _vm, so BindingContext must already hold a
            // LocateViewModel once InitializeComponent has run.
            this._vm = this.BindingContext as LocateViewModel;

            this.map.Focused += this.Map_Focused;

            this.map.PropertyChanged += this.Map_PropertyChanged;

            // Starts the map at a fixed default centre with a 10-mile radius until findMe or a
            // search moves it.
            this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(-27.470125, 153.021072), Distance.FromMiles(10)));

            this._dorrevio = DependencyService.Get<IMDKLDataService>();

            this._vm.RegisterSearchCallback((lat, lng) =>
            {
                // The map's pins are cleared with the dictionary, and the reset makes the next
                // region change fetch again even near the last fetch, so each store found is
                // pinned once and the first result becomes the selected store again.
                this._pins.Clear();
                this.map.CustomPins.Clear();
                this.map.Pins.Clear();
                this.distanceCheckReset = true;
                // A 3-mile radius is about 4.8 km, under the 50 km limit in Map_PropertyChanged,
                // and the reset flag forces the fetch anyway.
                this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, lng), Distance.FromMiles(3)));
            });
        }

        /// <summary>
        /// Same setup as the other constructor except for the signup toolbar handling.
        /// </summary>
        public LocatePage()
        {
            this.InitializeComponent();
            this.map.CustomPins = new List<CustomPin>();
            this._vm = this.BindingContext as LocateViewModel;

            this.map.Focused += this.Map_Focused;

            this.map.PropertyChanged += this.Map_PropertyChanged;

            this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(-27.470125, 153.021072), Distance.FromMiles(10)));

            this._dorrevio = DependencyService.Get<IMDKLDataService>();

            // Same search callback as the other constructor: clear every pin, force the next fetch
            // and centre on the searched point.
            this._vm.RegisterSearchCallback((lat, lng) =>
            {
                this._pins.Clear();
                this.map.CustomPins.Clear();
                this.map.Pins.Clear();
                this.distanceCheckReset = true;
                this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, lng), Distance.FromMiles(3)));
            });
        }
        private async void Tb_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Declared async void, so several region changes can run while an earlier fetch is still
        /// awaiting.
        /// </summary>
        private async void Map_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only visible-region changes matter; every other map property change is ignored.
            if (e.PropertyName == "VisibleRegion")
            {
                //if main page is tabbed page
                if (Application.Current.MainPage is TabbedPage tabbedPage)
                {
                    //is the tab that is being viewed a navigation page
                    if (tabbedPage.CurrentPage is NavigationPage navPage)
                    {
                        //and is the root page for the current tab NOT this page
                        if (navPage.RootPage.GetType() != typeof(LocatePage))
                        {
                            // While another tab is shown, region changes do not fetch; if the main
                            // page is not tabbed, the check is skipped.
                            return;
                        }
                    }
                }

                var map = (Map)sender;
                if (map.VisibleRegion != null)
                {
                    try
                    {
                        // Plain pans are only considered while the visible radius is under 50 km;
                        // a wider view fetches only on a reset or when its rounded radius differs
                        // from the last fetch.
                        if (map.VisibleRegion.Radius.Kilometers < 50 || this.distanceCheckReset || Math.Round(this.startRadius) != Math.Round(map.VisibleRegion.Radius.Kilometers))
                        {
                            // Within that, a pan must move the centre more than 15 km, or the
                            // last fetch's radius when that is smaller, from the last fetch
                            // centre, unless a reset or radius change forces it.
                            if (Location.CalculateDistance(
                                    map.VisibleRegion.Center.Latitude,
                                    map.VisibleRegion.Center.Longitude,
                                    this.startLat,
                                    this.startLng,
                                    DistanceUnits.Kilometers) > Math.Min(15, this.startRadius) || this.distanceCheckReset || Math.Round(this.startRadius) != Math.Round(map.VisibleRegion.Radius.Kilometers))
                            {
                                // The new fetch point is stored before the await, so region
                                // changes arriving during the fetch compare against it and do not
                                // start a duplicate request for the same area.
                                this.startLat = map.VisibleRegion.Center.Latitude;
                                this.startLng = map.VisibleRegion.Center.Longitude;
                                this.startRadius = map.VisibleRegion.Radius.Kilometers;
                                this.distanceCheckReset = false;
                                var lat = map.VisibleRegion.Center.Latitude;
                                var lng = map.VisibleRegion.Center.Longitude;

                                // The radius is truncated to whole kilometres, so a 4.83 km view
                                // asks for 4 and a view under 1 km asks for 0.
                                var results = await this._dorrevio.GetStores((int)map.VisibleRegion.Radius.Kilometers, lat, lng);
                                foreach (var result in results)
                                {
                                    // While no pin exists, each result becomes the selected store
                                    // and the panel collapses; once one result is pinned this
                                    // stops, so after a clear the selection ends on the first
                                    // pinnable result.
                                    if (this._pins.Count == 0)
                                    {
                                        this._vm.Store = result;
                                        this._vm.Expanded = false;
                                        this.MyDraggableView.HeightRequest = this.END_HEIGHT;
                                    }

                                    // Pins are keyed by StoreNumber, so a store already on the map
                                    // is skipped when overlapping regions return it again, and so is
                                    // a store without coordinates, which cannot be pinned.
                                    if (!this._pins.ContainsKey(result.StoreNumber) && result.Latitude.HasValue && result.Longitude.HasValue)
                                    {
                                        // The same store is added twice, once as a CustomPin with
                                        // only name and position and once as a Pin whose
                                        // BindingContext carries the store for NewPin_Clicked.
                                        this.map.CustomPins.Add(new CustomPin { Name = result.DisplayName, Position = new Position((double)result.Latitude.Value, (double)result.Longitude.Value) });

                                        var newPin = new Pin()
                                        {
                                            Type = PinType.Generic,
                                            BindingContext = result,
                                            Label = result.DisplayName,
                                            Position = new Position((double)result.Latitude.Value, (double)result.Longitude.Value)
                                        };
                                        newPin.MarkerClicked += this.NewPin_Clicked;

                                        this.map.Pins.Add(newPin);
                                        this._pins.Add(result.StoreNumber, result);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exe)
                    {
                        // A failed fetch leaves this region unfetched, so the next region change
                        // fetches again.
                        this.distanceCheckReset = true;
                    }
                }
            }
        }

        private void Map_Focused(object sender, FocusEventArgs e)
        {
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Compares the rendered height, so only a panel sitting exactly at END_HEIGHT counts
            // as collapsed; any other height closes it.
            if (this.MyDraggableView.Height == this.END_HEIGHT)
            {
                this.Expand();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Expanded height depends on display height in pixels: 1800 gives 1800 / 3 = 600, 2000
        /// gives 2000 / 4.5 ≈ 444, and 2400 passes both checks and gives 2400 / 5 = 480.
        /// </summary>
        private void Expand()
        {
            this._vm.Expanded = true;

            //animations
            var info = DeviceDisplay.MainDisplayInfo;
            var expandedHeight = info.Height / 3;
            if (info.Height > 1900)
            {
                expandedHeight = info.Height / 4.5;
            }

            if (info.Height > 2200)
            {
                expandedHeight = info.Height / 5;
            }

            // Animates HeightRequest from END_HEIGHT to the computed height, with a frame every 32
            // ms over EXTENSION_AMOUNT milliseconds.
            this.MyDraggableView.Animate("anim", (input) => { this.MyDraggableView.HeightRequest = input; }, this.END_HEIGHT, expandedHeight, rate: 32, easing: Easing.CubicOut, length: this.EXTENSION_AMOUNT);
        }

        /// <summary>
        /// Uses the same height steps as Expand; the animation starts from the computed expanded
        /// height, not from the panel's current height.
        /// </summary>
        private void Close()
        {
            this._vm.Expanded = false;
            //animations
            var info = DeviceDisplay.MainDisplayInfo;
            var expandedHeight = info.Height / 3;
            if (info.Height > 1900)
            {
                expandedHeight = info.Height / 4.5;
            }

            if (info.Height > 2200)
            {
                expandedHeight = info.Height / 5;
            }

            this.MyDraggableView.Animate("anim", (input) => { this.MyDraggableView.HeightRequest = input; }, expandedHeight, this.END_HEIGHT, rate: 32, easing: Easing.SinOut, length: this.EXTENSION_AMOUNT);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // With no selected store there is nothing to show, so taps are ignored.
            if (this._vm.Store == null) return;
            // A height of exactly END_HEIGHT or 120 counts as collapsed here; any other height
            // closes the panel.
            if (this.MyDraggableView.Height == this.END_HEIGHT || this.MyDraggableView.Height == 120)
            {
                this.Expand();
            }
            else
            {
                this.Close();
            }
        }

        private async void Settings_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushModalAsync(new NavigationPage(new SettingsPage()));
        }

        protected override async void OnAppearing()
        {
            // The view model refreshes and the favourite is reloaded from secure storage on every
            // appearance, while the location lookup below runs only once.
            base.OnAppearing();

            if (this.BindingContext is LocateViewModel vm)
            {
                vm.Refresh();
            }

            var storeNumber = await SecureStorage.GetAsync("FavStore");

            if (storeNumber != null)
            {
                this._vm.CurrentFavourite = storeNumber;
            }

            // findMe is async void, so loaded is set as soon as findMe reaches its first await,
            // not when the location has been resolved.
            if (this.loaded) return;

            this.findMe();
            this.loaded = true;
        }

        /// <summary>
        /// Checks the location permission without requesting it; moving the map here triggers the
        /// region handler and so the store fetch.
        /// </summary>
        private async void findMe()
        {
            var perms = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            try
            {
                switch (perms)
                {
                    case PermissionStatus.Granted:
                        this.map.IsShowingUser = true;
                        // The last known location can be null, in which case the map stays where
                        // it is.
                        var location = await Geolocation.GetLastKnownLocationAsync();

                        if (location != null)
                        {
                            Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                            this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMiles(3)));
                        }

                        break;

                    // Without permission, a custom event is logged and the map centres on the
                    // default point with a 5-mile radius; statuses not listed change nothing.
                    case PermissionStatus.Unknown:
                    case PermissionStatus.Denied:
                    case PermissionStatus.Restricted:
                        var appBoy = DependencyService.Get<Services.IAppboyPlatformDelegate>();
                        appBoy.LogCustomEvent("LocationPrime");
                        this.map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(-27.470125, 153.021072), Distance.FromMiles(5)));
                        break;
                }
            }
            catch (FeatureNotSupportedException)
            {
            }

            catch (FeatureNotEnabledException)
            {
            }

            catch (PermissionException)
            {
            }
            catch (Exception ex)
            {
                // Unable to get location
            }
        }

        private void NewPin_Clicked(object sender, EventArgs e)
        {
            // Pins created in Map_PropertyChanged carry their StorePublic as BindingContext, which
            // is read back here to select that store.
            var pin = (Pin)sender;

            if (pin != null)
            {
                var store = pin.BindingContext as Models.StorePublic;

                if (store != null)
                {
                    this._vm.Store = store;
                    this.Expand();
                }
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// The favourite is set on the view model first, then stored under the key OnAppearing
        /// reads back, then passed to SetFavStore.
        /// </summary>
        private async void Fav_Clicked(object sender, EventArgs e)
        {
            if (this._vm.Store != null)
            {
                this._vm.CurrentFavourite = this._vm.Store.StoreNumber;

                await SecureStorage.SetAsync("FavStore", this._vm.Store.StoreNumber);

                await this._vm.SetFavStore(this._vm.Store.StoreNumber);
            }
        }

        private async void Locate_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The reset is set before the permission check, so the move findMe makes fetches
                // stores even if it lands near the last fetch point.
                this.distanceCheckReset = true;

                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                // Only an undetermined status prompts the user; an explicit denial is not asked
                // again here.
                if (status == PermissionStatus.Unknown)
                {
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
            }
            catch (Exception exe)
            {
            }

            // findMe runs after any request above, so a grant from this tap centres the map.
            this.findMe();
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // Nothing to share until a store has been selected.
            if (this._vm.Store == null) return;
            // The coordinates keep a decimal point whatever the device's locale.
            var text = FormattableString.Invariant($"Check out this store! {this._vm.Store.StoreName}, {this._vm.Store.Address} and http://maps.google.com/maps?daddr={this._vm.Store.Latitude},{this._vm.Store.Longitude}");
            // Share failures are caught and ignored, so a tap on an unsupported device does
            // nothing visible.
            try
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = text,
                    Title = this._vm.Store.StoreName
                });
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Share is not supported on this device
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        private async void Directions_Clicked(object sender, EventArgs e)
        {
            // The tapped StackLayout must carry the LocateViewModel as its BindingContext, and a
            // store must be selected; otherwise nothing opens.
            if (!(sender is StackLayout layout))
            {
                return;
            }

            if (!(layout.BindingContext is LocateViewModel vm) || vm.Store == null)
            {
                return;
            }

            // Picks the maps URL by platform; other platforms open nothing.
            if (Device.RuntimePlatform == "iOS")
            {
                // The address is escaped for the query string, so characters such as & and # stay
                // part of it.
                await Launcher.OpenAsync($"http://maps.apple.com/?addr=DrareVia&daddr={Uri.EscapeDataString(vm.Store.Address)}");
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Launcher.OpenAsync($"http://maps.google.com/?DrareVia&daddr={Uri.EscapeDataString(vm.Store.Address)}");
            }
        }

        private void Call_Clicked(object sender, EventArgs e)
        {
            // Same sender and BindingContext checks as Directions_Clicked, without the check for a
            // selected store.
            if (!(sender is StackLayout layout))
            {
                return;
            }

            if (!(layout.BindingContext is LocateViewModel vm))
            {
                return;
            }

            try
            {
                // Dialer errors are caught and ignored by the handlers below.
                PhoneDialer.Open(vm.Store.PhoneNumber);
            }
            catch (ArgumentNullException anEx)
            {
                // Phone number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// The last highlighted hours cell, kept so its background can be reset when another cell
        /// is tapped.
        /// </summary>
        ViewCell lastCell;

        private void Hours_ItemTapped(object sender, EventArgs e)
        {
            // The previous cell is reset before the new one is checked, so tapping a cell without
            // a View clears the highlight and keeps the old reference.
            if (lastCell != null)
            {
                lastCell.View.BackgroundColor = Color.Transparent;
            }

            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.White;
                this.lastCell = viewCell;
            }
        }

        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            // Swipes only move the panel; they do not check whether a store is selected.
            if (e.Direction == SwipeDirection.Up)
            {
                this.Expand();
            }

            if (e.Direction == SwipeDirection.Down)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Focusing the search bar sets the panel to a third of the display height at once, without
        /// animation and without changing the view model's Expanded flag.
        /// </summary>
        private void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            var info = DeviceDisplay.MainDisplayInfo;
            var height = info.Height / 3;
            this.MyDraggableView.HeightRequest = height;
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            // Losing focus returns the panel to the collapsed height directly.
            this.MyDraggableView.HeightRequest = this.END_HEIGHT;
        }
    }
}
