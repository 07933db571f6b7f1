/*
 * Signs a user in through Facebook and registers them with the account service as a social login.
 * LoginFacebookAsync ends any current Facebook session, attaches a one-shot OnUserData handler and
 * requests profile fields. The profile arrives later through that handler, not from the awaited
 * call. On a completed request the handler parses the profile and registers it; on success it
 * writes the account to secure storage and to App's static fields. The callbacks are read when
 * data arrives, and without a FinishedLogin callback nothing is registered or stored.
 */
using System;
using System.Windows.Input;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class SocialLoginPageViewModel : MvvmHelpers.BaseViewModel
    {
        /// <summary>
        /// Receives the service result, which may be null or unsuccessful, or a generic failure
        /// model when registration throws.
        /// </summary>
        Action<LoginModel> _finishedLogin = null;
        Action _startLogin = null;
        IFacebookClient _facebookService = CrossFacebookClient.Current;

        public ICommand OnLoginWithFacebookCommand { get; set; }

        public SocialLoginPageViewModel()
        {
            OnLoginWithFacebookCommand = new Command(async () =>
            {
                await LoginFacebookAsync();
            });
        }

        public void FinishedLogin(Action<LoginModel> login)
        {
            _finishedLogin = login;
        }

        public void StartLogin(Action start)
        {
            _startLogin = start;
        }

        async System.Threading.Tasks.Task LoginFacebookAsync()
        {
            try
            {
                if (_facebookService.IsLoggedIn)
                {
                    _facebookService.Logout();
                }

                // Starts as null so that the lambda can refer to itself and detach after handling
                // an event.
                EventHandler<FBEventArgs<string>> userDataDelegate = null;

                userDataDelegate = async (object sender, FBEventArgs<string> e) =>
                {
                    // A null event returns before the detach at the end, so the handler stays
                    // attached for a later event.
                    if (e == null) return;

                    switch (e.Status)
                    {
                        case FacebookActionStatus.Completed:
                            var facebookProfile = await System.Threading.Tasks.Task.Run(() => JsonConvert.DeserializeObject<FacebookProfile>(e.Data));

                            if (_finishedLogin != null)
                            {
                                var dorrevio = new DORREVIODataService();

                                // Runs after the profile is parsed and before registration starts;
                                // it may be left unregistered.
                                if (_startLogin != null) _startLogin();

                                try
                                {
                                    // Sends the Facebook name and email together with the active
                                    // access token, flagged as a social registration.
                                    var result = await dorrevio.Register(new RegisterModel()
                                    {
                                        FirstName = facebookProfile.FirstName,
                                        LastName = facebookProfile.LastName,
                                        EmailAddress = facebookProfile.Email,
                                        AccessToken = _facebookService.ActiveToken,
                                        IsSocial = true
                                    });

                                    if (result != null && result.Success)
                                    {
                                        // Each value is stored under the key the other view models
                                        // read, for example FirstName for greetings and WALLET and
                                        // POINTS for the scan page balances. A null VIPNumber or
                                        // FavStore is saved as an empty string.
                                        await SecureStorage.SetAsync("Email", result.EmailAddress);
                                        await SecureStorage.SetAsync("FirstName", result.FirstName);
                                        await SecureStorage.SetAsync("LastName", result.LastName);
                                        await SecureStorage.SetAsync("Barcode", result.AccountNumber);
                                        await SecureStorage.SetAsync("VIP", result.VIP.ToString());
                                        await SecureStorage.SetAsync("VIPNumber", result.VIPNumber == null ? "" : result.VIPNumber);
                                        await SecureStorage.SetAsync("WALLET", result.WalletBalance.ToString());
                                        await SecureStorage.SetAsync("POINTS", result.CurrentPointsBalance.ToString());
                                        await SecureStorage.SetAsync("HASH", result.AccountHash);
                                        await SecureStorage.SetAsync("ID", result.Id);
                                        await SecureStorage.SetAsync("MemberPlan", result.MemberPlan);
                                        await SecureStorage.SetAsync("ExpireDate", result.ExpireDate);
                                        await SecureStorage.SetAsync("FavStore", result.FavStore == null ? "" : result.FavStore);

                                        App.FirstName = result.FirstName;
                                        App.IsVIP = result.VIP;
                                        App.EmailAddress = result.EmailAddress;
                                        App.CurrentReqestHash = result.AccountHash;

                                        // The platform Appboy implementation is switched to this
                                        // account's id and given its email and names.
                                        var appboy = DependencyService.Get<IAppboyPlatformDelegate>();
                                        appboy.ChangeUser(result.Id);
                                        appboy.SetUserDetails(result.EmailAddress, result.FirstName, result.LastName);
                                    }
                                    // Reached for every returned result, so the callback can
                                    // receive null or an unsuccessful model as well as a success.
                                    _finishedLogin(result);
                                }
                                catch (Exception)
                                {
                                    _finishedLogin(new LoginModel()
                                    {
                                        Success = false,
                                        Message = "Could not login at the moment, please try again"
                                    });
                                }
                            }
                            break;
                    }
                    // Detaches after any non-null status, so only the first response to this
                    // request is handled.
                    _facebookService.OnUserData -= userDataDelegate;
                };

                _facebookService.OnUserData += userDataDelegate;

                string[] fbRequestFields = { "email", "first_name", "gender", "last_name" };
                string[] fbPermisions = { "email" };
                // The awaited request only starts the flow; the profile reaches the handler above
                // through OnUserData.
                await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions);


            }
            catch (Exception)
            {

            }
        }
    }
}
