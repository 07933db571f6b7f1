/*
 * Sets up the forgot-password screen by coloring the page and the app's navigation or tab bar,
 * then hooking four callbacks into its view model. Loading callbacks show a loading popup, and the
 * matching completion callbacks remove it before navigating or alerting based on the boolean
 * result.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Helpers;
using DrareVia.Pages;
using DrareVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BasePage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            BackgroundColor = Color.FromRgb(237, 230, 219);

            if (Application.Current.MainPage is NavigationPage)
            {
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);
            }
            else if (Application.Current.MainPage is TabbedPage)
            {
                ((TabbedPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);
            }

            // Callbacks are wired only if a ForgotPasswordViewModel is already the binding context
            // after InitializeComponent; otherwise nothing is registered.
            if (this.BindingContext is ForgotPasswordViewModel vm)
            {
                vm.RegisterResendComplete(async (result) =>
                {
                    // Pops the popup pushed by the resend loading callback, so loading is expected
                    // to run first.
                    await Navigation.PopPopupAsync();
                    if (result)
                    {
                        // On success, the confirm page receives the email the view model holds at
                        // completion time.
                        await Navigation.PushAsync(new ForgotPasswordConfirmPage(vm.EmailAddress));
                    }
                    else
                    {
                        ShopAlertPopUp("Forgot Password", "OK", "OK", "Please check your email and try again", false, delegate { });
                    }
                });

                vm.RegisterResendLoading(async () =>
                {
                    await Navigation.PushPopupAsync(new Views.PopupPages.LoadingPopup());
                });

                vm.RegisterResetPasswordComplete(async (result) =>
                {
                    await Navigation.PopPopupAsync();
                    if (result)
                    {
                        // A successful reset leaves this page; a failed one only removes the
                        // popup.
                        await Navigation.PopAsync();
                    }
                });


                vm.RegisterResetPasswordLoading(async () =>
                {
                    await Navigation.PushPopupAsync(new Views.PopupPages.LoadingPopup());
                });
            }
        }
    }
}
