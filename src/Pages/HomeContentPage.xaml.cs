/*
 * Code-behind for a home tab page that keeps its HomeViewModel refreshed and handles taps on cards
 * and a scan button. The view model is refreshed when the page appears and whenever a "Refresh"
 * message arrives. Tapping a card opens it in a modal detail page. A rewards-balance card, like
 * the scan button, instead switches the tabbed main page to its second tab.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DrareVia.ViewModels;
using Xamarin.Forms;

namespace DrareVia.Pages
{
    public partial class HomeContentPage : BasePage
    {
        /// <summary>
        /// Set in OnAppearing; until then, the message handler skips refreshing because this is
        /// null.
        /// </summary>
        HomeViewModel vm;
        bool _firstLoaded = false;

        public HomeContentPage()
        {
            InitializeComponent();
            // Subscribed once per page instance, in the constructor, and not unsubscribed here.
            MessagingCenter.Subscribe<object>(App.Msg, "Refresh", (obj) =>
            {
                if (vm != null)
                    vm.Refresh();
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // If BindingContext is not a HomeViewModel, vm becomes null and the next line throws.
            vm = BindingContext as HomeViewModel;
            vm.Refresh();

            // The started task is not awaited, so BalanceUpdate can run at the same time as
            // UpdateBalanceValue below.
            Task.Factory.StartNew(async () =>
            {
                await vm.BalanceUpdate();
            });

            await vm.UpdateBalanceValue();
        }

        async void Settings_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new SettingsPage()));
        }

        async void ContentButton_Clicked(object sender, EventArgs e)
        {
            var card = (sender as Button).BindingContext as Models.AppboyContentCard;
            if (card != null)
                await Navigation.PushModalAsync(new PromoDetailPage(card));
        }

        async void Content_Clicked(object sender, EventArgs e)
        {
            var card = (sender as Views.Custom.PancakeView).BindingContext as Models.AppboyContentCard;
            // A non-card BindingContext gives null, which opens nothing.
            if (card != null && card.IsRewardsBalanceCard)
            {
                var host = Application.Current.MainPage as TabbedPage;
                if (host != null)
                {
                    // Index 1 is the second tab, so the main page needs at least two children.
                    host.CurrentPage = host.Children[1];
                }
            }
            else
            {
                if (card != null)
                    await Navigation.PushModalAsync(new PromoDetailPage(card));
            }
        }

        void ScanButton_Clicked(object sender, EventArgs e)
        {
            var host = Application.Current.MainPage as TabbedPage;
            if (host != null)
            {
                host.CurrentPage = host.Children[1];
            }
        }
    }
}
