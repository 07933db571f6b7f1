/*
 * Sets up the email verification screen: it fills the view model with the address and the
 * code-sent text, then gives it callbacks that open and close a loading popup and decide where to
 * go once verification ends.
 */
using System;
using Xamarin.Forms;
using DrareVia.ViewModels;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Views.PopupPages;
using DrareVia.Models;


namespace DrareVia.Views.Register
{
    public partial class RegisterVerificationPage : Pages.BasePage
    {
		public RegisterVerificationPage(string emailAddress, string password = "", bool retry = false)
		{
			InitializeComponent();
			// The XAML binding context must be a RegisterConfirmViewModel, since vm is used
			// without a null check.
			var vm = BindingContext as RegisterConfirmViewModel;
			vm.EmailAddress = emailAddress;
			vm.EmailSentText = string.Format(Languages.AppResources.CodeSent, emailAddress);
            vm.RegisterLoading(async () => await Navigation.PushPopupAsync(new LoadingPopup(), true));
            vm.RegisterResend(async () => await Navigation.PushPopupAsync(new LoadingPopup(), true));
            vm.RegisterFinishResend(async (obj) => await Navigation.PopPopupAsync(true));
			vm.RegisterFinishLoading(async (model) =>
			{
				// Closes the loading popup first, then acts on the result.
				await Navigation.PopPopupAsync(true);
				if (model.Success)
                {
                    if(model.VIP){
                        await Navigation.PushAsync(new WelcomeVIPPage("Welcome,"));
                    }else{
                        await Navigation.PushAsync(new WelcomeUserPage("Welcome,"));
                    }
				}
                else if (!string.IsNullOrEmpty(model.MaskedEmail))
                {
                    // A failed result that carries a masked email opens the VIP issue page with
                    // the whole result; any other failure shows its message in an alert.
                    await Navigation.PushAsync(new VIPIssueFoundPage(model));
				}
				else
				{
					ShopAlertPopUp("Verification Code", "OK", "OK", model.Message, false, (s, arg) =>
					{
					});
				}
			});
		}
    }
}
