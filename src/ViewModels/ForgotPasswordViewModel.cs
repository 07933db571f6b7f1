/*
 * Each command checks its enabled flag, calls the registered loading callback, and awaits the
 * IMDKLDataService call from DependencyService. It then passes the result to the registered
 * complete callback, and any exception becomes false. The enabled flags are computed from the
 * fields, and each field's setter announces the flag that reads it.
 */
using System;
using System.Windows.Input;
using DrareVia.Services;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// Both forgot-password pages: sending the reset code to an email, then resetting the
    /// password with that code. Each callback gets whether the service accepted the request.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        string _email;
        string _code;
        string _password;
        string _confirmPassword;

        /// <summary>
        /// Each slot holds one callback. A Register method replaces the earlier one, and an unset
        /// slot is skipped through ?.Invoke.
        /// </summary>
        Action _resendLoading;
        Action<bool> _resendComplete;
        Action _resetLoading;
        Action<bool> _resetComplete;

        public ICommand ResendCommand { get; }
        public ICommand ResetPasswordCommand { get; }

        public ForgotPasswordViewModel()
        {
            ResendCommand = new Command(async () =>
            {
                // The Command has no CanExecute, so this guard stops a tap on a disabled button
                // without calling either callback.
                if (!IsSendCodeButtonEnabled)
                    return;

                _resendLoading?.Invoke();
                bool sent;
                try
                {
                    sent = await DependencyService.Get<IMDKLDataService>().SendPasswordResetLink(EmailAddress);
                }
                catch (Exception)
                {
                    sent = false;
                }
                // Here false covers both a refused request and any thrown exception.
                _resendComplete?.Invoke(sent);
            });

            ResetPasswordCommand = new Command(async () =>
            {
                if (!IsResetEnabled)
                    return;

                _resetLoading?.Invoke();
                bool reset;
                try
                {
                    // ConfirmPassword is not sent, because IsResetEnabled has already required it
                    // to equal Password.
                    reset = await DependencyService.Get<IMDKLDataService>().ResetPassword(EmailAddress, Code, Password);
                }
                catch (Exception)
                {
                    reset = false;
                }
                _resetComplete?.Invoke(reset);
            });
        }

        public void RegisterResendLoading(Action loading) => _resendLoading = loading;

        public void RegisterResendComplete(Action<bool> complete) => _resendComplete = complete;

        public void RegisterResetPasswordLoading(Action loading) => _resetLoading = loading;

        public void RegisterResetPasswordComplete(Action<bool> complete) => _resetComplete = complete;

        public string EmailAddress
        {
            get => _email;
            set => SetProperty(ref _email, value, onChanged: () => OnPropertyChanged(nameof(IsSendCodeButtonEnabled)));
        }

        /// <summary>
        /// An address of only spaces counts as empty, so "  " keeps the send button disabled.
        /// </summary>
        public bool IsSendCodeButtonEnabled => !string.IsNullOrWhiteSpace(EmailAddress);

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value, onChanged: () => OnPropertyChanged(nameof(IsResetEnabled)));
        }

        public string Password
        {
            get => _password;
            // A change to Code, Password or ConfirmPassword announces IsResetEnabled. That flag
            // needs non-space text in Code but only non-empty text in Password, so a Password of "
            // " that matches ConfirmPassword passes.
            set => SetProperty(ref _password, value, onChanged: () => OnPropertyChanged(nameof(IsResetEnabled)));
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value, onChanged: () => OnPropertyChanged(nameof(IsResetEnabled)));
        }

        /// <summary>
        /// The code and both passwords are filled and the passwords match.
        /// </summary>
        public bool IsResetEnabled => !string.IsNullOrWhiteSpace(Code) && !string.IsNullOrEmpty(Password) && Password == ConfirmPassword;
    }
}
