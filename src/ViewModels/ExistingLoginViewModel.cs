/*
 * Backs an email-and-password sign-in form. LoginCommand can run only when both fields are
 * non-empty; it calls Login on its own DORREVIODataService, and on success writes the account
 * fields to SecureStorage, copies the main ones into App's static fields and passes the user to
 * IAppboyPlatformDelegate. The view hears of progress only through two registered callbacks, one
 * before the call and one with the result, so they must be registered before the command runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class ExistingLoginViewModel : MvvmHelpers.BaseViewModel
    {
        public ICommand LoginCommand {get;set;}
        private IMDKLDataService _dorrevioAPI;
        /// <summary>
        /// Single callbacks, not events: each Register call replaces the previous one, and a null
        /// callback is skipped when the command runs.
        /// </summary>
        private Action _loginLoading;
        private Action<LoginModel> _loginFinishedLoading;

        public ExistingLoginViewModel()
        {
            _dorrevioAPI = new DORREVIODataService();

            LoginCommand = new Command<ExistingLoginViewModel>(
            async (ExistingLoginViewModel ExistingLoginViewModel) =>
            {
                if (_loginLoading != null)
                {
                    _loginLoading();
                }

                try
                {
                    // The command parameter is unused; the typed EmailAddress and Password are
                    // sent.
                    var loggedIn = await _dorrevioAPI.Login(EmailAddress, Password);

                    if (loggedIn != null)
                    {
                        if (loggedIn.Success == true)
                        {
                            // All fields are written before the App statics change; if any
                            // SetAsync throws, the catch below reports it as a connection failure.
                            await SecureStorage.SetAsync("Email", loggedIn.EmailAddress);
                            await SecureStorage.SetAsync("FirstName", loggedIn.FirstName);
                            await SecureStorage.SetAsync("LastName", loggedIn.LastName);
                            await SecureStorage.SetAsync("Barcode", loggedIn.AccountNumber);
                            // bool.ToString() stores "True" or "False", which App.OnStart
                            // lowercases when it reads VIP back.
                            await SecureStorage.SetAsync("VIP", loggedIn.VIP.ToString());
                            // VIPNumber and FavStore fall back to an empty string because SetAsync
                            // does not accept a null value.
                            await SecureStorage.SetAsync("VIPNumber", loggedIn.VIPNumber == null ? "" : loggedIn.VIPNumber);
                            await SecureStorage.SetAsync("WALLET", loggedIn.WalletBalance.ToString());
                            await SecureStorage.SetAsync("POINTS", loggedIn.CurrentPointsBalance.ToString());
                            await SecureStorage.SetAsync("HASH", loggedIn.AccountHash);
                            await SecureStorage.SetAsync("ID", loggedIn.Id);
                            await SecureStorage.SetAsync("MemberPlan", loggedIn.MemberPlan);
                            await SecureStorage.SetAsync("ExpireDate", loggedIn.ExpireDate);
                            await SecureStorage.SetAsync("FavStore", loggedIn.FavStore == null ? "" : loggedIn.FavStore);

                            App.FirstName = loggedIn.FirstName;
                            App.IsVIP = loggedIn.VIP;
                            App.EmailAddress = loggedIn.EmailAddress;
                            App.CurrentReqestHash = loggedIn.AccountHash;

                            var appboy = DependencyService.Get<IAppboyPlatformDelegate>();
                            appboy.ChangeUser(loggedIn.Id);
                            appboy.SetUserDetails(loggedIn.EmailAddress, loggedIn.FirstName, loggedIn.LastName);
                            appboy.LogCustomEvent("AppLogin");
                        }

                        // Verification is checked even when Success is false, and the resend uses
                        // the typed address through the DependencyService-registered service
                        // rather than _dorrevioAPI.
                        if (loggedIn.VerificationNeeded == true)
                        {
                            await DependencyService.Get<IMDKLDataService>().ResendVerify(EmailAddress);
                        }
                    }

                    if (_loginFinishedLoading != null)
                    {
                        // A locked account replaces the reply with a failure message regardless of
                        // Success; a null reply is passed on as null.
                        if (loggedIn != null && loggedIn.Locked == true)
                        {
                            _loginFinishedLoading(new LoginModel() { Success = false, Message = "This account is currently locked, please contact customer support." });
                        }
                        else
                        {
                            _loginFinishedLoading(loggedIn);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from the call, the storage writes or the resend ends here, and
                    // the view gets a failure model instead.
                    if (_loginFinishedLoading != null)
                    {
                        _loginFinishedLoading(new LoginModel() { Success = false, Message = "Failed to connect to our server, please try again" });
                    }
                }
            },
            (ExistingLoginViewModel arg) => IsEnabled);
        }

        /// <summary>
        /// Read by the command's can-execute check, which Command re-queries only when
        /// ChangeCanExecute is called in the setters below.
        /// </summary>
        public bool IsEnabled
        {
            get {
                if (string.IsNullOrEmpty(EmailAddress) || string.IsNullOrEmpty(Password))
                    return false;

                return true;
            }
        }

        public void RegisterLoginLoading(Action loadingAction)
        {
            _loginLoading = loadingAction;
        }

        public void RegisterLoginFinishedLoading(Action<LoginModel> finishedLoading)
        {
            _loginFinishedLoading = finishedLoading;
        }

        private string email;
        public string EmailAddress
        {
            get => email;
            set
            {
                SetProperty(ref email, value);
                // Raising CanExecuteChanged lets bound controls re-evaluate whether the command can
                // run once a field changes.
                OnPropertyChanged(nameof(LoginCommand));
                ((Command)LoginCommand).ChangeCanExecute();
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        private string password;
        public string Password
        {
            get => password;
            // Mirrors EmailAddress, so the command's enabled state follows every password edit.
            set { SetProperty(ref password, value);
                OnPropertyChanged(nameof(LoginCommand));
                ((Command)LoginCommand).ChangeCanExecute();
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
