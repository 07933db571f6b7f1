/*
 * Shows a coupon card in a modal page, logs a click on the card's Id when the page is built, and
 * keeps screen brightness at full while the page is visible.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrareVia.Models;
using DrareVia.Services;
using ZXing.Common;
using ZXing;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponDetailPage : BasePage
    {
        public CouponDetailPage(AppboyCouponContentCard card)
        {
            InitializeComponent();
            BindingContext = card;
            DependencyService.Get<IAppboyPlatformDelegate>().LogContentCardClicked(card.Id);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Brightness goes to full each time the page appears, and OnDisappearing resets it, so
            // these two calls must stay paired.
            DependencyService.Get<IBrightnessService>().SetBrightness(1.0F);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IBrightnessService>().ResetBrightness();
        }

        async void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void Scan_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();

            // This runs only after the modal has closed. If the root page is not a TabbedPage, the
            // tab switch is skipped, and Children[1] needs at least two tabs.
            if (Application.Current.MainPage is TabbedPage tabbedPage)
            {
                tabbedPage.CurrentPage = tabbedPage.Children[1];
            }
        }
    }
}
