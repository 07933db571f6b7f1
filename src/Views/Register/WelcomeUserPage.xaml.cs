/*
 * Shows a welcome screen bound to a view model built from the given message, with no navigation
 * bar or back button, then replaces the app's root page with MainPage, either after two seconds on
 * appearing or through the action registered with the view model.
 */
using System.Threading.Tasks;
using DrareVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DrareVia.Views.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeUserPage : DrareVia.Pages.BasePage
    {
        WelcomeUserViewModel _vm;
        public WelcomeUserPage(string msg)
        {
            InitializeComponent();

            _vm = new WelcomeUserViewModel(msg);
            BindingContext = _vm;

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            _vm.RegisterAction(async () =>
            {
                Application.Current.MainPage = new MainPage();
            });
        }

        protected override async void OnAppearing()
        {
            // base.OnAppearing runs only after this delay, so it runs after the root page has
            // already been replaced.
            await Task.Delay(2000);

            Application.Current.MainPage = new MainPage();
            base.OnAppearing();
        }
    }
}
