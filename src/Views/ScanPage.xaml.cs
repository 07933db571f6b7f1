/*
 * Shows a scanned barcode with copy, settings and transaction actions, and drives screen
 * brightness around the page's visibility. Each appearance refreshes the view model, samples
 * brightness on the first appearance only, then sets full brightness if this page is the visible
 * tab; disappearing resets it.
 */
using System;
using DrareVia.Pages;
using DrareVia.Services;
using DrareVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : BasePage
    {
        ScanPageViewModel vm;

        bool loaded;

        public ScanPage()
        {
            InitializeComponent();
            // The view model comes from the XAML binding context, so OnAppearing skips the refresh
            // when it is not a ScanPageViewModel.
            vm = BindingContext as ScanPageViewModel;
        }

        async void Settings_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new SettingsPage()));
        }

        async void Copy_Clicked(object sender, EventArgs e)
        {
            await Clipboard.SetTextAsync(vm.Barcode);
            DependencyService.Get<IAppboyPlatformDelegate>().ShowSlideup("Successfully copied to clipboard", 1);
        }

        async void TransactionButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new TransactionPage())
            {
                BarTextColor = Color.Black
            });
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (vm != null)
                await vm.Refresh();

            // Sampling happens before the first SetBrightness call, so later appearances keep the
            // first sample instead of a forced level.
            if (!loaded)
            {
                loaded = true;

                DependencyService.Get<IBrightnessService>().SampleBrightness();
            }

            // Full brightness needs a tabbed main page whose selected tab is a navigation stack
            // rooted at a ScanPage.
            if (Application.Current.MainPage is TabbedPage tb)
            {
                if (tb.CurrentPage is NavigationPage navigationPage)
                {
                    if (navigationPage.RootPage.GetType() == typeof(ScanPage)) 
                        DependencyService.Get<IBrightnessService>().SetBrightness(1f);
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DependencyService.Get<IBrightnessService>().ResetBrightness();
        }
    }
}
