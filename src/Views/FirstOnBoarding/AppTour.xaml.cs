/*
 * Shows a four-slide introductory tour with no back button or navigation bar, and sends the user
 * on to the login selection page. The tile list is the page's binding context, so the XAML binds
 * to it directly. The user leaves either with the skip handler or by swiping to the last tile,
 * which opens the next page on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrareVia.Views.Login;
using Xamarin.Forms;

namespace DrareVia.Views.FirstOnBoarding
{
    public partial class AppTour : ContentPage
    {
        /// <summary>
        /// The order of the tiles matters: the last index (Count - 1, which is 3 here) triggers the
        /// automatic move on, so adding a tile moves that trigger.
        /// </summary>
        List<TourTile> tiles = new List<TourTile>();
        public AppTour()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            tiles.Add(new TourTile()
            {
                MainTitle = "Earn Rewards Dollars",
                SubTitle = "Earn $1 for every $10 you spend through the app or scan in store."
            });
            tiles.Add(new TourTile()
            {
                MainTitle = "Exclusive coupons",
                SubTitle = "Available only for app users and VIP members."
            });
              tiles.Add(new TourTile()
            {
                MainTitle = "Find your local store.",
                SubTitle = "You're never too far away from your favourite cuppa."
            });
              tiles.Add(new TourTile()
            {
                MainTitle = "Get the VIP! treatment",
                SubTitle = "VIP's can sync their membership, so no need to use a card."
            });
            // Bindings resolve against the List itself, not against the page's own properties.
            BindingContext = tiles;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
        async void Skip_Clicked(object sender, EventArgs e)
        {
            // The login page is pushed on top rather than replacing this one, so the tour stays
            // underneath; the stack-top check below relies on that.
            await Navigation.PushAsync(new LoginSelectionPage());
        }

        async void tour_PositionChanged(object sender, PositionChangedEventArgs e)
        {
       
            // With four tiles, this matches only when the position reaches 3.
            if (e.CurrentPosition == tiles.Count - 1)
            {
                // Reaching the last slide waits 2000 ms before opening the login choice, unless
                // the tour is no longer on top by then (Skip, or an earlier arrival, opened it).
                // The handler does not check whether the user swiped away during the wait.
                await Task.Delay(2000);
                if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] != this) return;
                await Navigation.PushAsync(new LoginSelectionPage());
            } 
        }
    }
}
