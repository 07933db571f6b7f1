/*
 * Shows a fixed list of settings entries and handles taps on them. Some entries open fixed web
 * pages in the external browser. The four account entries first get a handoff code, then open an
 * account page with a redirect parameter chosen by the entry. The code is fetched from the data
 * service using the ID and HASH values in secure storage, and App.Handoff keeps it for later taps.
 * The constructor takes the view model from the XAML binding context, refreshes it, and registers
 * a logout callback that replaces the main page with a fresh login selection navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;
using DrareVia.Services;
using DrareVia.ViewModels;
using DrareVia.Views.Login;
using DrareVia.Views.PopupPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        SettingsViewModel vm;
        public ObservableCollection<string> Items { get; set; }

        public SettingsPage()
        {
            InitializeComponent();
            // The binding context only exists after InitializeComponent, so this order matters; if
            // it is not a SettingsViewModel, vm is null and Refresh throws.
            vm = BindingContext as SettingsViewModel;
            vm.Refresh();
            vm.RegisterLogout(() =>
            {
                Application.Current.MainPage = new NavigationPage(new LoginSelectionPage());
            });
            Items = new ObservableCollection<string>
            {
                "Update Account Details",
                "Change Password",
                "VIP Portal",
                "Notification Preferences",
                "App FAQ’s",
                "App Terms & Conditions",
                "VIP Terms & Conditions",
                "Customer Service",
                "Privacy Policy"
            };

            MyListView.ItemsSource = Items;
        }


        /// <summary>
        /// Closes this page by popping the modal stack, so it assumes the page was shown modally.
        /// </summary>
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void MyListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            string url = "https://accounts.rewards.example/Login/FromApp?id=";
            // Taps are matched on the displayed text, so these literals must match the Items
            // strings exactly, including the curly apostrophe in the FAQ entry.
            if (e.Item.ToString() == "Privacy Policy")
            {
                await Browser.OpenAsync("https://www.rewards.example/privacy-policy/", BrowserLaunchMode.External);
            }
            if (e.Item.ToString() == "VIP Terms & Conditions")
            {
                await Browser.OpenAsync("https://www.rewards.example/vipupdate", BrowserLaunchMode.External);
            }
            if (e.Item.ToString() == "App Terms & Conditions")
            {
                await Browser.OpenAsync("https://www.rewards.example/app-faq/", BrowserLaunchMode.External);
            }
            if (e.Item.ToString() == "App FAQ’s")
            {
                await Browser.OpenAsync("https://support.rewards.example/servicedesk/customer/portal/4/group/17", BrowserLaunchMode.External);
            }
            if (e.Item.ToString() == "Customer Service")
            {
                await Browser.OpenAsync("https://www.rewards.example/contact-us/", BrowserLaunchMode.External);
            }
            if(e.Item.ToString() == "VIP Portal" || e.Item.ToString() == "Update Account Details" || e.Item.ToString() == "Change Password" || e.Item.ToString() == "Notification Preferences")
            {
                await Navigation.PushPopupAsync(new LoadingPopup(), true);
                try
                {
                    string usrId = await SecureStorage.GetAsync("ID");
                    string hash = await SecureStorage.GetAsync("HASH");
                    var handoffCode = string.Empty;
                    // The service is only called when no non-empty code is cached; if it returns
                    // an empty code, the next tap asks again.
                    if (string.IsNullOrEmpty(App.Handoff))
                    {
                        var response = await DependencyService.Get<IMDKLDataService>().PortalHandOff(usrId, hash);
                        App.Handoff = handoffCode = response.code;
                    }
                    else
                    {
                        handoffCode = App.Handoff;
                    }

                    // For example, tapping "Change Password" opens the base address, then the
                    // code, then "&redirect=password".
                    string redirect = string.Empty;
                    if (e.Item.ToString() == "VIP Portal")
                    {
                        redirect = "&redirect=portal";
                    }
                    else if (e.Item.ToString() == "Update Account Details")
                    {
                        redirect = "&redirect=account";
                    }
                    else if (e.Item.ToString() == "Change Password")
                    {
                        redirect = "&redirect=password";
                    }
                    else if (e.Item.ToString() == "Notification Preferences")
                    {
                        redirect = "&redirect=notifications";
                    }

                    await Browser.OpenAsync(url + handoffCode + redirect, BrowserLaunchMode.External);
                }
                catch (Exception)
                {
                }
                // This runs both after success and after any exception swallowed above, so the
                // loading popup is always dismissed.
                await Navigation.PopPopupAsync();
            }

        }
    }
}
