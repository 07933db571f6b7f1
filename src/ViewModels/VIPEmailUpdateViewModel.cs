/*
 * View model for updating a VIP membership's email address. The page sets the new address, the
 * unmasked old address, the account hash and the VIP number, registers its callbacks, and then
 * executes CheckCommand. The command sends these to the data service's MaskedVerify. On success it
 * writes the returned profile fields into SecureStorage, passes the user details to the Appboy
 * platform delegate and calls the success callback. An unsuccessful result, or any exception, goes
 * to the failure callback instead. MaskedEmail feeds the Description text shown to the user.
 */
using System;
using MvvmHelpers;
using Xamarin.Forms;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;

namespace DrareVia.ViewModels
{
    public class VIPEmailUpdateViewModel: BaseViewModel
    {
        private string _newEmailAddress;
        public Action _checkSuccess;
        public Action<LoginModel> _checkFailure;
        public Action _startCheck;
        private string _unMaskedEmail;
        private string _accountHash;
        private string _vipNumber;
        private string _maskedEmail;

        public ICommand CheckCommand { get; set; }

        private IMDKLDataService _dorrevioAPI;

        public VIPEmailUpdateViewModel()
        {
            // Each view model instance creates its own DORREVIODataService.
            _dorrevioAPI = new DORREVIODataService();

            // The command parameter is not used; the call reads the properties bound on this
            // instance.
            CheckCommand = new Command<VIPEmailUpdateViewModel>(async (VIPEmailUpdateViewModel model) =>
            {
                // The start callback runs before the network call begins, so the page can react
                // before awaiting.
                if(_startCheck != null)
                {
                    _startCheck.Invoke();
                }

                try
                {
                    LoginModel lm = await _dorrevioAPI.MaskedVerify(NewEmailAddress, UnMaskedEmail, AccountHash, VIPNumber);

                    if (lm.Success)
                    {
                        // save details
                        await SecureStorage.SetAsync("Email", lm.EmailAddress);
                        // If any SetAsync call throws, the catch below reports the generic
                        // failure, while the keys written before it stay stored.
                        await SecureStorage.SetAsync("FirstName", lm.FirstName);
                        await SecureStorage.SetAsync("LastName", lm.LastName);
                        await SecureStorage.SetAsync("Barcode", lm.AccountNumber);
                        await SecureStorage.SetAsync("VIP", lm.VIP.ToString());
                        // A null VIPNumber is stored as an empty string.
                        await SecureStorage.SetAsync("VIPNumber", lm.VIPNumber == null ? "" : lm.VIPNumber);
                        await SecureStorage.SetAsync("WALLET", lm.WalletBalance.ToString());
                        await SecureStorage.SetAsync("POINTS",lm.CurrentPointsBalance.ToString());
                        await SecureStorage.SetAsync("HASH", lm.AccountHash);
                        await SecureStorage.SetAsync("ID", lm.Id);

                        //user signed in, so send data to Appboy
                        IAppboyPlatformDelegate appboyPlatformDelegate = DependencyService.Get<IAppboyPlatformDelegate>(DependencyFetchTarget.GlobalInstance);
                        // The platform delegate is fetched as the global instance; the user
                        // details are set first, then the identified user is switched to lm.Id.
                        appboyPlatformDelegate.SetUserDetails(lm.EmailAddress, lm.FirstName, lm.LastName);
                        appboyPlatformDelegate.ChangeUser(lm.Id);

                        if (_checkSuccess != null)
                        {
                            _checkSuccess.Invoke();
                        }
                        // Returning here keeps the failure callback below from also running after
                        // a success.
                        return;
                    }

                    // An unsuccessful result is passed through unchanged, so the handler receives
                    // the service's own Message.
                    if(_checkFailure != null)
                    {
                        _checkFailure.Invoke(lm);
                    }
                }catch(Exception)
                {
                    if(_checkFailure != null)
                    {
                        // Exceptions from the service or from storage are turned into a synthetic
                        // failed result with a generic message.
                        _checkFailure.Invoke(new LoginModel() { Success = false, Message = "Could not register at the moment, please try again" });
                    }
                }
            });
        }

        /// <summary>
        /// Each Register method replaces the previously registered callback; a callback that was
        /// never registered is skipped when the command runs.
        /// </summary>
        public void RegisterStartCheck(Action start)
        {
            _startCheck = start;
        }

        public void RegisterSuccess(Action success)
        {
            _checkSuccess = success;
        }

        public void RegisterFailure(Action<LoginModel> fail)
        {
            _checkFailure = fail;
        }

        public string NewEmailAddress
        {
            get => _newEmailAddress;
            set => SetProperty(ref _newEmailAddress, value);
        }

        public string UnMaskedEmail
        {
            get => _unMaskedEmail;
            set => SetProperty(ref _unMaskedEmail, value);
        }

        public string MaskedEmail
        {
            get => _maskedEmail;
            set
            {
                SetProperty(ref _maskedEmail, value);
                // Description interpolates MaskedEmail, so its change notice has to follow the
                // MaskedEmail update.
                OnPropertyChanged("Description");
            }
        }

        public string AccountHash
        {
            get => _accountHash;
            set => SetProperty(ref _accountHash, value);
        }

        public string Description
        {
            get => $"Update membership with your new email address by entering your old one ({MaskedEmail})";
        }

        public string VIPNumber
        {
            get => _vipNumber;
            set => SetProperty(ref _vipNumber, value);
        }
    }
}
