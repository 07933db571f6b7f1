/*
 * Exposes the stored customer name, VIP flag, VIP number, plan and expiry date for the settings
 * page, along with the app version, and handles logout. Refresh reads each value from secure
 * storage into fields and then raises the matching change notifications. LogoutCommand clears all
 * stored values and then runs the action given to RegisterLogout.
 */
using System;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        string _name = null;

        string _isVIP = string.Empty;
        string _vipNumber = string.Empty;
        string _planName = string.Empty;
        string _expireDate = string.Empty;

        Action _logout;
        public ICommand LogoutCommand { get; set; }

        public async void Refresh()
        {
            var fname = await SecureStorage.GetAsync("FirstName");
            var lname = await SecureStorage.GetAsync("LastName");
            _vipNumber = await SecureStorage.GetAsync("VIPNumber");
            _isVIP = await SecureStorage.GetAsync("VIP");
            // String concatenation treats a missing part as empty, so when neither name is stored
            // the result is a single space.
            _name = fname + " " + lname;
            if (string.IsNullOrEmpty(_vipNumber))
            {
                _vipNumber = string.Empty;
            }
            _planName = await SecureStorage.GetAsync("MemberPlan");
            _expireDate = await SecureStorage.GetAsync("ExpireDate");

            OnPropertyChanged("CustomerName");
            OnPropertyChanged("VIPNumber");
            OnPropertyChanged("IsVIP");
            OnPropertyChanged("ExpireDate");
            OnPropertyChanged("PlanName");
        }

        public SettingsViewModel()
        {
            LogoutCommand = new Command<SettingsViewModel>((vm) =>
            {
                // Storage is cleared before the callback runs, so the logout action finds no
                // stored account values.
                SecureStorage.RemoveAll();
                if (_logout != null)
                {
                    _logout();
                }
            });
        }

        public bool IsVIP
        {
            get
            {
                // The flag is written from a bool's ToString, which gives "True" or "False", so
                // the value is lowercased before the comparison.
                return _isVIP.ToLower() == "true";
            }
        }


        public string VIPNumber => _vipNumber;

        public string CustomerName => _name;

        public string ExpireDate => _expireDate;

        public string PlanName => _planName;


        public void RegisterLogout(Action logout)
        {
            _logout = logout;
        }

        public string Version
        {
            get
            {
                return "Version: " + VersionTracking.CurrentVersion + " " + VersionTracking.CurrentBuild;
            }
        }
    }
}
