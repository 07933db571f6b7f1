/*
 * Code-behind for a modal Xamarin.Forms page that takes its view model from BindingContext, has
 * the view model's loading start and end callbacks push and pop a loading popup, reloads data
 * whenever the page appears, and closes itself from a toolbar item.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using DrareVia.ViewModels;
using DrareVia.Views.PopupPages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionPage : ContentPage
    {
        private TransactionPageViewModel _vm;

        public TransactionPage()
        {
            InitializeComponent();

            // BindingContext must already hold a TransactionPageViewModel after
            // InitializeComponent, since _vm is used straight away.
            _vm = this.BindingContext as TransactionPageViewModel;

            _vm.RegisterStartLoading(async () => 
            {
                await this.Navigation.PushPopupAsync(new LoadingPopup());
            });

            _vm.RegisterEndLoading(async () => 
            {
                await this.Navigation.PopPopupAsync();
            });
        }

        protected async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Assumes this page was pushed modally.
            await Navigation.PopModalAsync();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so data reloads each time the page returns to view.
            await  _vm.Load();
        }
    }
}
