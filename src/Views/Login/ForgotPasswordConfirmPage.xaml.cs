/*
 * Sets up the password-reset confirmation screen. It gives the page and the app's navigation or
 * tab bar a beige colour, passes the email to the view model, and registers two callbacks. The
 * loading callback shows a popup. The completion callback removes that popup, then opens the
 * sign-in page on success or shows an alert on failure.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Views.PopupPages;
using DrareVia.Pages;
using DrareVia.ViewModels;

namespace DrareVia.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordConfirmPage : BasePage
    {
        public ForgotPasswordConfirmPage(string emailAddress)
        {
            InitializeComponent();
            BackgroundColor = Color.FromRgb(237, 230, 219);

            // If the main page is neither kind, the bar colour stays as it was.
            if (Application.Current.MainPage is NavigationPage)
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);

            if (Application.Current.MainPage is TabbedPage)
                ((TabbedPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);

            var vm = BindingContext as ForgotPasswordViewModel;
            vm.EmailAddress = emailAddress;

            if (vm != null)
            {
                vm.RegisterResetPasswordComplete(async (result) =>
                {
                    // Popping first removes the loading popup, so it is not left covering the next
                    // page or the alert.
                    await Navigation.PopPopupAsync(true);

                    if (result == true)
                    {
                        await Navigation.PushAsync(new ExistingSignInPage());
                    }

                    else
                    {
                        ShopAlertPopUp("Forgot Password", "OK", "OK", "Please check the code and try again.", false, (s, arg) => { });
                    }
                });

                vm.RegisterResetPasswordLoading(async () =>
                {
                    await Navigation.PushPopupAsync(new LoadingPopup(), true);
                });
            }
        }
    }
}
