/*
 * Fills the view model from the login model and registers callbacks that show a loading popup
 * while the VIP email check runs, then either open the verification page or show a mismatch alert.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Models;
using DrareVia.ViewModels;
using DrareVia.Views.PopupPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VIPEmailUpdatePage : Pages.BasePage
    {
        public VIPEmailUpdatePage(LoginModel lm)
        {
            InitializeComponent();
            // The XAML must set the binding context to a VIPEmailUpdateViewModel; otherwise the
            // cast yields null and the next assignment throws.
            var vm = BindingContext as VIPEmailUpdateViewModel;
            vm.NewEmailAddress = lm.EmailAddress;
            vm.AccountHash = lm.AccountHash;
            vm.VIPNumber = lm.VIPNumber;
            vm.MaskedEmail = lm.MaskedEmail;
          
            vm.RegisterStartCheck(async () =>
            {
                await this.Navigation.PushPopupAsync(new LoadingPopup());
            });
            
            vm.RegisterSuccess( async () =>
            {
                // Removes the loading popup pushed by the start callback before navigating on.
                await this.Navigation.PopPopupAsync();
                await this.Navigation.PushAsync(new RegisterVerificationPage(lm.EmailAddress,"",false));
            });
            
            vm.RegisterFailure(async(model) =>
            {
                await this.Navigation.PopPopupAsync();
                // The close handler is empty, so dismissing the alert leaves the user on this
                // page.
                ShopAlertPopUp("Register", "OK", "OK", $"The email doesn't match the VIP membership number {lm.VIPNumber} in our records, sorry. \nAre you sure there're right?", false, (s, arg) =>
                {
                });
            });
            
          
        }
    }
}
