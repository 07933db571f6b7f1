/*
 * Wires the view model supplied by the page's XAML to navigation: after initializing it with the
 * login data, it hands over callbacks that show or hide a loading popup around sending and open
 * either the verification page or the email update page.
 */
using System;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Models;
using DrareVia.Pages;
using DrareVia.ViewModels;
using DrareVia.Views.PopupPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VIPIssueFoundPage : BasePage
    {
        public VIPIssueFoundPage(LoginModel lm)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets the binding context; the cast yields
            // null if the XAML binds another type.
            var vm = BindingContext as VIPIssueFoundViewModel;
            vm.Init(lm);
            vm.RegisterStartSendAction(async () =>
            {
                await Navigation.PushPopupAsync(new LoadingPopup());
            });
            // Pops whichever popup is on top, so it is expected to close the loading popup pushed
            // by the start action.
            vm.RegisterEndSendAction(async () =>
            {
                await Navigation.PopPopupAsync();
            });
            vm.RegisterKeepAction(async () =>
            {
                await Navigation.PushAsync(new RegisterVerificationPage(lm.EmailAddress, "", false));
            });
            vm.RegisterUpdateAction(async () =>
            {
                await Navigation.PushAsync(new VIPEmailUpdatePage(lm));
            });
        }
    }
}
