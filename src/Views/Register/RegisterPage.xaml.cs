/*
 * Builds the registration screen and connects its view model's loading callbacks to navigation. A
 * loading popup appears when loading starts. When loading finishes with a login result, the popup
 * is removed and the user goes to a VIP or regular welcome page, sees an alert, or moves to an
 * issue page.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using DrareVia.ViewModels;
using DrareVia.Views.PopupPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrareVia.Models;

namespace DrareVia.Views.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : Pages.BasePage
    {
        public RegisterPage()
        {
            InitializeComponent();

            if (Application.Current.MainPage is NavigationPage navigationPage)
            {
                // change the bar color of Navigation
                navigationPage.BarBackgroundColor =
                    Color.FromRgb(237, 230, 219);
            }

            var vm = BindingContext as RegisterViewModel;
            vm.RegisterLoading(async () =>
            {
                await Navigation.PushPopupAsync(new LoadingPopup());
            });

            vm.RegisterFinishLoading(async (LoginModel lm) =>
            {
                // The loading popup is popped before any branch, so each outcome continues from
                // the registration page.
                await Navigation.PopPopupAsync();
                if (lm != null && lm.Success)
                {
                    if (lm.VIP)
                    {
                        await Navigation.PushAsync(new WelcomeVIPPage("Welcome,"));
                    }
                    else
                    {
                        await Navigation.PushAsync(new WelcomeUserPage("Welcome,"));
                    }
                }
                else if (string.IsNullOrEmpty(lm.MaskedEmail))
                {
                    ShopAlertPopUp("Register", "OK", "OK", lm.Message, false, (s, arg) =>
                    {

                    });

                }
                else
                {
                    // Copies the entered email and VIP number onto the result so the issue page
                    // receives them with the masked email.
                    lm.EmailAddress = vm.EmailAddress;
                    lm.VIPNumber = vm.VIPNumber;
                    await Navigation.PushAsync(new VIPIssueFoundPage(lm));
                }
            });
        }
    }
}
