/*
 * Shows one content card in a modal page, bound through a PromoCardViewModel, and logs a click for
 * the card's Id once the page is built; the stored card then decides how the option button opens
 * its link and whether the modal closes.
 */
using System;
using DrareVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoDetailPage : BasePage
    {
        private Models.AppboyContentCard _card;

        public PromoDetailPage(Models.AppboyContentCard card)
        {
            InitializeComponent();

            BindingContext = new PromoCardViewModel(card);
            // Runs on every construction, so opening the page counts as a click before any button
            // is tapped.
            DependencyService.Get<Services.IAppboyPlatformDelegate>().LogContentCardClicked(card.Id);

            this._card = card;
        }

        async void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void Option_Clicked(System.Object sender, System.EventArgs e)
        {
            // When OpensInWebView is set a link opens in the app's browser and the page stays
            // open; otherwise an empty link just closes the page.
            if (_card.OpensInWebView)
            {
                if (!string.IsNullOrEmpty(_card.LinkUrl))
                    await Browser.OpenAsync(_card.LinkUrl, BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                if (!string.IsNullOrEmpty(_card.LinkUrl))
                {
                    await Browser.OpenAsync(_card.LinkUrl, BrowserLaunchMode.External);
                }

                // Popped after any external launch too, so this branch always leaves the page.
                await Navigation.PopModalAsync();
            }
        }
    }
}
