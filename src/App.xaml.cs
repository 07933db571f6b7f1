/*
 * Holds the signed-in user's details in static fields that other code reads directly, and picks
 * the page the app opens on. The constructor registers the data services and installs the theme.
 * OnStart reads the saved account values from SecureStorage, copies them into the static fields
 * and shows either MainPage or the app tour. OnAppLinkReceived turns the segments of an incoming
 * link into one action, such as switching tabs, clearing the stored account, opening the portal or
 * re-checking VIP status.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rg.Plugins.Popup.Services;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrareVia.Services;
using DrareVia.Views;
using DrareVia.Views.Login;
using DrareVia.Helpers;
using DrareVia.Models;
using DrareVia.CustomControls;

using MonkeyCache.FileStore;
using DrareVia.ViewModels;
using static DrareVia.Models.Constants;
using System.CodeDom.Compiler;

namespace DrareVia
{
    public partial class App : Application
    {
        public static bool IsPushEnabled = false;
        public static string FirstName = string.Empty;
        public static string EmailAddress = string.Empty;
        public static string CurrentReqestHash = string.Empty;
        public static bool IsVIP = false;
        public static string Handoff = string.Empty;
        /// <summary>
        /// Used as the sender of the Refresh message sent after a VIP update, so subscribers can
        /// match on this one shared object.
        /// </summary>
        public static Object Msg = new object();

        public App()
        {
            InitializeComponent();
            DependencyService.Register<IMDKLDataService, DORREVIODataService>();
            DependencyService.Register<IDataStore<Item>, MockDataStore>();
            ICollection<ResourceDictionary> mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                // Clearing first leaves LanleRexTheme as the only merged dictionary, so any
                // dictionaries merged earlier are dropped.
                mergedDictionaries.Clear();
                mergedDictionaries.Add(new Styles.LanleRexTheme());
            }
        }

        protected override async void OnStart()
        {
            // SecureStorage.GetAsync yields null for a key never written, so after a fresh install
            // email, FirstName and the hash are null here.
            string email = await SecureStorage.GetAsync("Email");
            EmailAddress = email;

            FirstName = await SecureStorage.GetAsync("FirstName");

            CurrentReqestHash = await SecureStorage.GetAsync("HASH");

            string isVIP = await SecureStorage.GetAsync("VIP");

            // Login stores bool.ToString(), which is "True" or "False"; lowercasing lets "True"
            // match, and a missing key leaves IsVIP false.
            if (isVIP != null)
            {
                IsVIP = isVIP.ToLower() == "true";
            }
            else
            {
                IsVIP = false;
            }

            // A stored email marks a signed-in user: MainPage opens and IAppboyPlatformDelegate is
            // switched to the stored ID; otherwise sign-in starts at the app tour.
            if (!string.IsNullOrEmpty(email))
            {
                this.MainPage = new MainPage();
                var userId = await SecureStorage.GetAsync("ID");
                DependencyService.Get<IAppboyPlatformDelegate>().ChangeUser(userId);
            }
            else
            {
                this.MainPage = new SignInNavigationPage(new Views.FirstOnBoarding.AppTour());
            }
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        public async void OnAppLinkReceived(List<string> data)
        {
            // Keywords are tested in this order and only the first one found in the list acts, so
            // a link holding both clear and coupon only clears.
            if (data.Count >= 1)
            {
                if (data.Contains("locationprime"))
                {
                    await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                }
                else if (data.Contains("clear"))
                {
                    // Removing every stored value also removes Email, so the next OnStart shows
                    // the app tour rather than MainPage.
                    SecureStorage.RemoveAll();

                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginSelectionPage());
                }
                else if (data.Contains("coupon"))
                {
                    // coupon selects child 2, store child 3 and scan child 1; when MainPage is not
                    // a TabbedPage the link changes nothing.
                    var currentPage = Xamarin.Forms.Application.Current.MainPage as TabbedPage;
                    if (currentPage != null)
                        currentPage.CurrentPage = currentPage.Children[2];
                }
                else if (data.Contains("store"))
                {
                    var currentPage = Xamarin.Forms.Application.Current.MainPage as TabbedPage;
                    if (currentPage != null)
                        currentPage.CurrentPage = currentPage.Children[3];
                }
                else if (data.Contains("scan"))
                {
                    var currentPage = Xamarin.Forms.Application.Current.MainPage as TabbedPage;

                    if (currentPage != null)
                        currentPage.CurrentPage = currentPage.Children[1];
                }
                else if (data.Contains("portal"))
                {
                    try
                    {
                        string portalUrl = "https://accounts.loyalty-portal.example/Login/FromApp?id=";

                        // The hand-off is requested with the stored ID and hash, and the returned
                        // code is both kept in Handoff and placed in the URL.
                        var hash = await SecureStorage.GetAsync("HASH");
                        var userId = await SecureStorage.GetAsync("ID");

                        var portalHandOffResponse = await DependencyService.Get<IMDKLDataService>().PortalHandOff(userId, hash);
                        Handoff = portalHandOffResponse.code;

                        string couponCode = string.Empty;

                        // A coupon code is read only from a four-segment link, as its last
                        // segment; otherwise couponcode is empty. For example [a, portal, b, X1]
                        // gives couponcode=X1 after escaping.
                        if (data.Count == 4)
                        {
                            couponCode = data[3];
                        }

                        string portalRedirect = "&redirect=coupon&couponcode=" + Uri.EscapeDataString(couponCode);

                        await Browser.OpenAsync($"{portalUrl}{portalHandOffResponse.code}{portalRedirect}", BrowserLaunchMode.External);

                    }
                    catch (Exception)
                    {
                    }
                }
                else if (data.Contains("pushprime"))
                {
                }
                else if (data.Contains("vip"))
                {
                    try
                    {
                        var email = await SecureStorage.GetAsync("Email");
                        var hash = await SecureStorage.GetAsync("HASH");
                        // A null or unsuccessful reply leaves every stored value and IsVIP
                        // unchanged.
                        var responseModel = await DependencyService.Get<IMDKLDataService>().VIPAuth(email, hash);

                        if (responseModel != null)
                        {
                            if (responseModel.Success)
                            {
                                if (!string.IsNullOrEmpty(responseModel.VIPNumber))
                                {
                                    // VIPNumber and MemberPlan are overwritten only when the reply
                                    // carries a value, so an empty field keeps what login stored.
                                    await SecureStorage.SetAsync("VIPNumber", responseModel.VIPNumber);
                                }

                                // The stored flag follows the reply either way, so a false reply
                                // replaces a VIP flag stored earlier.
                                await SecureStorage.SetAsync("VIP", responseModel.VIP.ToString());
                                IsVIP = responseModel.VIP;

                                if (!string.IsNullOrEmpty(responseModel.MemberPlan))
                                {
                                    await SecureStorage.SetAsync("MemberPlan", responseModel.MemberPlan);
                                }

                                // Sent after IsVIP is updated so listeners for Refresh read the
                                // new value.
                                MessagingCenter.Send(App.Msg, "Refresh");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
