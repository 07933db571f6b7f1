/*
 * Code-behind for the coupon list page, which takes its view model from the BindingContext set in
 * XAML and asks it to refresh each time the page appears. Tapping a coupon card or its button
 * opens a modal detail page for the bound card, a downward swipe or a tap runs the refresh
 * command, and settings opens modally.
 */
using FFImageLoading.Forms;
using System;
using DrareVia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponPage : BasePage
    {
        private bool _firstLoaded = false;

        private ViewModels.CouponViewModel _vm = null;

        public CouponPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets the BindingContext; any other context
            // type leaves this null.
            _vm = BindingContext as ViewModels.CouponViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_vm != null)
            {
                await _vm.Refresh(false);
            }
        }

        private async void Settings_Clicked(object sender, EventArgs e)
        {
            // Wrapping in a NavigationPage gives the modal settings page its own navigation stack.
            await Navigation.PushModalAsync(new NavigationPage(new Pages.SettingsPage()));
        }

        private async void PancakeView_Clicked(object sender, EventArgs e)
        {
            // Only a bound AppboyCouponContentCard opens a detail page; other binding contexts are
            // ignored.
            if ((sender as Views.Custom.PancakeView).BindingContext is AppboyCouponContentCard card)
            {
                await Navigation.PushModalAsync(new CouponDetailPage(card));
            }
        }

        private async void Coupon_Clicked(object sender, EventArgs e)
        {
            if ((sender as Button).BindingContext is AppboyCouponContentCard card)
            {
                await Navigation.PushModalAsync(new CouponDetailPage(card));
            }
        }

        void SwipeGestureRecognizer_Swiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            // Only a downward swipe refreshes; other directions do nothing.
            if (e.Direction == SwipeDirection.Down)
            {
                _vm.RefreshCommand.Execute(null);
            }
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            _vm.RefreshCommand.Execute(null);
        }
    }
}
