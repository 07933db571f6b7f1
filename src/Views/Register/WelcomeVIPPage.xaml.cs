using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrareVia.ViewModels;
using System.Threading.Tasks;
using DrareVia.CustomControls;

namespace DrareVia.Views.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeVIPPage : Pages.BasePage
    {
        private WelcomeUserViewModel _vm;

        public WelcomeVIPPage(string msg)
        {
            InitializeComponent();

            // Hiding the back button and bar leaves the user no way to leave the page during the
            // timed pause before the switch.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            this._vm = new WelcomeUserViewModel(msg);
            this.BindingContext = this._vm;
        }

        protected override async void OnAppearing()
        {
            // The page shows the message for two seconds before moving on.
            await Task.Delay(2000);

            // Replacing the root page drops this page and its navigation stack.
            Application.Current.MainPage = new MainPage();

            base.OnAppearing();
        }
    }
}
