/*
 * Code-behind for a sign-in page that repaints itself and its host bar, then connects the login
 * view model's callbacks to the UI. When login starts, the loading callback pushes a loading
 * popup. When it ends, the finished callback pops the top popup and routes the result to a welcome
 * page, a verification page or an alert. The finished callback relies on the loading popup still
 * being on top of the popup stack.
 */
using System;

using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using DrareVia.Models;
using DrareVia.Pages;
using DrareVia.ViewModels;
using DrareVia.Languages;
using DrareVia.Views.PopupPages;
using DrareVia.Views.Register;
using System.Net.Http.Headers;
using DrareVia.Views.Custom;
using Rg.Plugins.Popup.Extensions;

namespace DrareVia.Views.Login
{
    public partial class ExistingSignInPage : BasePage
    {
        public ExistingSignInPage()
        {
            InitializeComponent();

            // InitializeComponent must set BindingContext to an ExistingLoginViewModel; otherwise
            // vm is null and the registrations below throw.
            ExistingLoginViewModel vm = BindingContext as ExistingLoginViewModel;

            // Repaints the page and the host navigation or tab bar in the same beige, overriding
            // the LANTALIABgColor resource set in XAML.
            this.BackgroundColor = Color.FromRgb(237, 230, 219);
            // The bar checks are independent; if MainPage is neither a NavigationPage nor a
            // TabbedPage, only the page background changes.
            if (Application.Current.MainPage is NavigationPage)
            {
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);
            }

            if (Application.Current.MainPage is TabbedPage)
            {
                ((TabbedPage)Application.Current.MainPage).BarBackgroundColor = Color.FromRgb(237, 230, 219);
            }

            vm.RegisterLoginLoading(async () =>
            {
                await base.Navigation.PushPopupAsync(new LoadingPopup());
            });

            // The popup is popped before any branch, so it closes whether login succeeded, failed
            // or returned no result.
            vm.RegisterLoginFinishedLoading(async (lm) =>
            {
                await base.Navigation.PopPopupAsync();
                if (lm != null)
                {
                    // On success, the VIP flag alone picks the welcome page; both get the same
                    // greeting.
                    if (lm.Success)
                    {
                        if (lm.VIP)
                        {
                            await base.Navigation.PushAsync(new WelcomeVIPPage("Welcome back,"));
                        }
                        else
                        {
                            await base.Navigation.PushAsync(new WelcomeUserPage("Welcome back,"));
                        }
                    }
                    else
                    {
                        // Checks run in order, so an account needing verification is routed there
                        // even if it is also locked or has a message.
                        if (lm.VerificationNeeded)
                        {
                            await base.Navigation.PushAsync(new RegisterVerificationPage(lm.EmailAddress, "", false));
                        }
                        else if (lm.Locked)
                        {
                            ShopAlertPopUp("Whoops, wrong password", "OK", "OK", "Your account is on a meal break, and has been temporarily disabled for 48hours.\n To regain access, please contact our customer care team on 1800 000 000 during business hours(8AM to 5PM, AEST).", false, (sender, arg) =>
                            {
                                return;
                            });

                        }
                        else if (!string.IsNullOrEmpty(lm.Message))
                        {
                            // The server-supplied message is shown only when the account is
                            // neither unverified nor locked.
                            ShopAlertPopUp("Whoops, wrong password", "OK", "OK", lm.Message, false, (sender, arg) =>
                            {
                                return;
                            });
                        }
                        else
                        {
                            ShopAlertPopUp("Login", "OK", "OK", "Please check your username and try again", false, (sender, arg) =>
                            {
                                return;
                            });
                        }
                    }
                }
                else
                {
                    // A null result is treated as a connectivity failure rather than bad
                    // credentials.
                    ShopAlertPopUp("Login", "OK", "OK", "Please check your internet connection and try again", false, (sender, arg) =>
                    {
                        return;
                    });
                }
            });


        }

        /// <summary>
        /// Async void, as an event handler; exceptions from the push are not observed by a caller.
        /// </summary>
        private async void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            await base.Navigation.PushAsync(new ForgotPasswordPage());
        }
    }
}
