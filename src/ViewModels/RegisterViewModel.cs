/*
 * RegisterCommand checks IsEnabled, calls the loading callback and sends a RegisterModel built
 * from the fields through IMDKLDataService. On success it stores the member, then passes the
 * result on. StoreMember is shared with RegisterConfirmViewModel. Each required field's setter
 * goes through Set, which announces IsEnabled and any colour property that depends on the field,
 * while the VIP number and signup code use SetProperty directly.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using PhoneNumbers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// The registration form. The mobile number and password fields turn red while the number is
    /// not a valid Australian one or the passwords differ; the register button needs every field
    /// but the VIP number and signup code.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        /// <summary>
        /// Fields that fail validation get this light red background; valid or empty fields use
        /// white.
        /// </summary>
        static readonly Color InvalidBG = Color.FromRgb(255, 205, 205);

        string _firstName;
        string _lastName;
        string _email;
        DateTime? _dob;
        string _mobile;
        string _vipNumber;
        string _signupCode;
        string _password;
        string _confirmPassword;

        Action _loading;
        Action<LoginModel> _finishLoading;

        public ICommand RegisterCommand { get; }

        public RegisterViewModel()
        {
            RegisterCommand = new Command(async () =>
            {
                // The Command has no CanExecute, so this guard stops a tap on a disabled button
                // without calling either callback.
                if (!IsEnabled)
                    return;

                _loading?.Invoke();
                LoginModel result;
                try
                {
                    // SignupCode is sent as CouponCode. A null reply becomes a failure model, so
                    // result.Success is never read from null.
                    result = await DependencyService.Get<IMDKLDataService>().Register(new RegisterModel
                    {
                        FirstName = FirstName,
                        LastName = LastName,
                        EmailAddress = EmailAddress,
                        DOB = DOB,
                        Mobile = Mobile,
                        VIPNumber = VIPNumber,
                        CouponCode = SignupCode,
                        Password = Password
                    }) ?? new LoginModel { Success = false, Message = "Could not register at the moment, please try again" };

                    if (result.Success)
                    {
                        // If storing throws, the catch below replaces the successful result with
                        // the connection-failure model.
                        await StoreMember(result);
                    }
                }
                catch (Exception)
                {
                    result = new LoginModel { Success = false, Message = "Failed to connect to our server, please try again" };
                }
                _finishLoading?.Invoke(result);
            });
        }

        /// <summary>
        /// Stores a signed-in member as ExistingLoginViewModel does: secure storage, App's statics
        /// and the marketing SDK's user.
        /// </summary>
        internal static async Task StoreMember(LoginModel lm)
        {
            // Every value is written before the App statics and the delegate are touched.
            // VIPNumber and FavStore are stored as empty strings when null, and the flags and
            // balances are stored through ToString.
            await SecureStorage.SetAsync(Constants.EMAIL, lm.EmailAddress);
            await SecureStorage.SetAsync(Constants.FIRST_NAME, lm.FirstName);
            await SecureStorage.SetAsync(Constants.LAST_NAME, lm.LastName);
            await SecureStorage.SetAsync(Constants.BARCODE, lm.AccountNumber);
            await SecureStorage.SetAsync(Constants.VIP, lm.VIP.ToString());
            await SecureStorage.SetAsync(Constants.VIP_NUMBER, lm.VIPNumber ?? "");
            await SecureStorage.SetAsync(Constants.WALLET, lm.WalletBalance.ToString());
            await SecureStorage.SetAsync(Constants.POINTS, lm.CurrentPointsBalance.ToString());
            await SecureStorage.SetAsync(Constants.CURRENT_HASH, lm.AccountHash);
            await SecureStorage.SetAsync(Constants.CURRENT_UID, lm.Id);
            await SecureStorage.SetAsync(Constants.MEMBER_PLAN, lm.MemberPlan);
            await SecureStorage.SetAsync(Constants.EXPIRE_DATE, lm.ExpireDate);
            await SecureStorage.SetAsync(Constants.FAV, lm.FavStore ?? "");

            // Only these four values are copied into App's statics; the rest are kept in secure
            // storage alone.
            App.FirstName = lm.FirstName;
            App.IsVIP = lm.VIP;
            App.EmailAddress = lm.EmailAddress;
            App.CurrentReqestHash = lm.AccountHash;

            var appboy = DependencyService.Get<IAppboyPlatformDelegate>();
            // The user is switched to lm.Id before its e-mail and names are set.
            appboy.ChangeUser(lm.Id);
            appboy.SetUserDetails(lm.EmailAddress, lm.FirstName, lm.LastName);
        }

        /// <summary>
        /// Replaces any earlier loading callback. With none set, the command skips the call.
        /// </summary>
        public void RegisterLoading(Action loading) => _loading = loading;

        /// <summary>
        /// The callback always gets a model: the service's reply, or a failure with a message.
        /// </summary>
        public void RegisterFinishLoading(Action<LoginModel> finishLoading) => _finishLoading = finishLoading;

        bool IsMobileValid
        {
            get
            {
                try
                {
                    var util = PhoneNumberUtil.GetInstance();
                    // Region AU makes the parser read a number without a country code as
                    // Australian. Text that cannot be parsed throws NumberParseException, which
                    // counts as invalid. Both callers test Mobile for empty first, so this only
                    // runs on non-empty text.
                    return util.IsValidNumber(util.Parse(Mobile, "AU"));
                }
                catch (NumberParseException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// An empty confirmation never shows red, so after typing the first password both fields
        /// stay white until the second one is started.
        /// </summary>
        bool PasswordsDiffer => !string.IsNullOrEmpty(ConfirmPassword) && Password != ConfirmPassword;

        /// <summary>
        /// An empty field stays white. A value such as "12", parsed as AU, is not a valid number,
        /// so the field turns red.
        /// </summary>
        public Color MobileBG => !string.IsNullOrEmpty(Mobile) && !IsMobileValid ? InvalidBG : Color.White;

        public Color PasswordBG => PasswordsDiffer ? InvalidBG : Color.White;

        public Color ConfirmPasswordBG => PasswordsDiffer ? InvalidBG : Color.White;

        /// <summary>
        /// Names and email need non-space text, while Mobile and Password need only non-empty text.
        /// VIPNumber and SignupCode are not checked.
        /// </summary>
        public bool IsEnabled =>
            !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) &&
            !string.IsNullOrWhiteSpace(EmailAddress) && DOB != null &&
            !string.IsNullOrEmpty(Mobile) && IsMobileValid &&
            !string.IsNullOrEmpty(Password) && Password == ConfirmPassword;

        /// <summary>
        /// Passes SetProperty a callback that announces each alsoChanged name and then IsEnabled,
        /// so the dependent colours and the button refresh along with the field.
        /// </summary>
        bool Set<T>(ref T field, T value, string name, params string[] alsoChanged)
        {
            return SetProperty(ref field, value, name, () =>
            {
                foreach (var other in alsoChanged)
                    OnPropertyChanged(other);
                OnPropertyChanged(nameof(IsEnabled));
            });
        }

        public string FirstName { get => _firstName; set => Set(ref _firstName, value, nameof(FirstName)); }

        public string LastName { get => _lastName; set => Set(ref _lastName, value, nameof(LastName)); }

        public string EmailAddress { get => _email; set => Set(ref _email, value, nameof(EmailAddress)); }

        public DateTime? DOB { get => _dob; set => Set(ref _dob, value, nameof(DOB)); }

        /// <summary>
        /// Mobile also announces MobileBG, because the red background is computed from it.
        /// </summary>
        public string Mobile { get => _mobile; set => Set(ref _mobile, value, nameof(Mobile), nameof(MobileBG)); }

        /// <summary>
        /// The optional fields skip Set, because IsEnabled does not read them.
        /// </summary>
        public string VIPNumber { get => _vipNumber; set => SetProperty(ref _vipNumber, value); }

        public string SignupCode { get => _signupCode; set => SetProperty(ref _signupCode, value); }

        /// <summary>
        /// Both password setters announce both backgrounds, because PasswordsDiffer compares the
        /// two values and colours both fields.
        /// </summary>
        public string Password { get => _password; set => Set(ref _password, value, nameof(Password), nameof(PasswordBG), nameof(ConfirmPasswordBG)); }

        public string ConfirmPassword { get => _confirmPassword; set => Set(ref _confirmPassword, value, nameof(ConfirmPassword), nameof(PasswordBG), nameof(ConfirmPasswordBG)); }
    }
}
