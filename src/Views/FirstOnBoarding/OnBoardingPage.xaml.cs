/*
 * Shows an onboarding page with no back button or navigation bar. Its finish handler logs an
 * "AppTour" custom event, then pushes the login selection page.
 */
using System;
using System.Threading.Tasks;
using DrareVia.Pages;
using DrareVia.Services;
using DrareVia.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views.FirstOnBoarding
{

    public class TourTile
    {
        public string MainTitle { get; set; }
        public string SubTitle { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPage : BasePage
    {
        int appearingCount;
        public OnBoardingPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// An async void event handler: no caller awaits it, so an exception from the logging call
        /// or from the push goes to the synchronization context.
        /// </summary>
        async void AnimationView_OnFinish(object sender, EventArgs e)
        {
            DependencyService.Get<IAppboyPlatformDelegate>().LogCustomEvent("AppTour");
            await Task.Delay(2);
            await Navigation.PushAsync(new LoginSelectionPage());
        }
    }
}
