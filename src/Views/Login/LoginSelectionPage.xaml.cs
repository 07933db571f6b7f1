/*
 * Serves as a start screen offering sign-in, registration, Facebook login and store browsing, with
 * the navigation bar and back button hidden. The hardware back press is also swallowed, so users
 * cannot leave by going back. On iOS, both registration entry points first check app tracking
 * permission and pass the outcome to a privacy setting before opening the register page. Facebook
 * login runs through one view model kept for the page's lifetime: a start callback shows a loading
 * popup, and a finish callback removes it, then opens a VIP or regular welcome page or shows an
 * alert.
 */
using System;
using DrareVia.Languages;
using DrareVia.Models;
using DrareVia.Services;
using DrareVia.ViewModels;
using DrareVia.Views.PopupPages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrareVia.Views.Register;
using DrareVia.Pages;

namespace DrareVia.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSelectionPage : BasePage
    {
        /// <summary>
        /// One instance serves every Facebook tap, so each tap registers its start and finish
        /// callbacks on the same object again.
        /// </summary>
        SocialLoginPageViewModel social = new SocialLoginPageViewModel();
        public LoginSelectionPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void SignInButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ExistingSignInPage());
        }

        /// <summary>
        /// Returning true marks the back press as handled, so it does not navigate away from this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        async void RegisterButton_Clicked(object sender, EventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                IAppTrackingTransparencyPermission service = DependencyService.Get<IAppTrackingTransparencyPermission>();
                var status = await service.CheckStatusAsync();
                // If the status is not already denied, the user is prompted. RequestAsync is not
                // awaited, so the register page may be pushed before the callback sets privacy.
                if (status != PermissionStatus.Denied)
                {
                    service.RequestAsync(s =>
                    {
                        PrivancyImp(s);
                    });
                }
                else
                {
                    PrivancyImp(status);
                }
            }
            await Navigation.PushAsync(new RegisterPage());
        }

        /// <summary>
        /// Only Denied turns user privacy on; any other status, such as granted or not yet
        /// determined, turns it off.
        /// </summary>
        void PrivancyImp(PermissionStatus status)
        {
            IAppboyPlatformDelegate instance = DependencyService.Get<IAppboyPlatformDelegate>();
            if (status == PermissionStatus.Denied)
            {
                instance.SetUserAppPrivacy(true);
            }
            else
            {
                instance.SetUserAppPrivacy(false);
            }
        }


        void FBLogin_Clicked(object sender, EventArgs e)
        {
            //Login With Facebok
            social.OnLoginWithFacebookCommand.Execute(null);

            social.StartLogin(async () =>
            {
                await Navigation.PushPopupAsync(new LoadingPopup());
            });

            social.FinishedLogin(async (LM) =>
            {
                // The loading popup is removed first, so the welcome page or alert is not covered
                // by it.
                await Navigation.PopPopupAsync();
                if (LM.Success)
                {
                    // The VIP flag from the login result chooses between the two welcome pages,
                    // both given the same greeting text.
                    if (LM.VIP)
                    {
                        await Navigation.PushAsync(new WelcomeVIPPage("Welcome,"));
                    }
                    else
                    {
                        await Navigation.PushAsync(new WelcomeUserPage("Welcome,"));
                    }
                }
                else
                {
                    ShopAlertPopUp("Login", "OK", "OK", LM.Message, false, (s, arg) => { });
                }

            });
        }

        async void StoreBrowse_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new LocatePage(true)));
        }

        /// <summary>
        /// Follows the same permission-then-register flow as the register button, for a tapped
        /// element.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                IAppTrackingTransparencyPermission service = DependencyService.Get<IAppTrackingTransparencyPermission>();
                var status = await service.CheckStatusAsync();
                if (status != PermissionStatus.Denied)
                {
                    service.RequestAsync(s =>
                    {
                        PrivancyImp(s);
                    });
                }
                else
                {
                    PrivancyImp(status);
                }
            }
            await Navigation.PushAsync(new RegisterPage());
        }
    }
}
