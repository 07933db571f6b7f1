/*
 * VerifyCommand checks the code field, calls the loading callback and awaits Verify. On success it
 * stores the member through RegisterViewModel.StoreMember, then passes the model to the finish
 * callback. ResendCommand wraps ResendVerify in the same callback pattern, with no enabled check.
 * Every exception becomes a failure model with a connection message.
 */
using System;
using System.Windows.Input;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// Verifies the code e-mailed to a new member, or sends a new one. A verified member is
    /// stored as a signed-in one.
    /// </summary>
    public class RegisterConfirmViewModel : BaseViewModel
    {
        string _email;
        string _emailSentText;
        string _code;

        /// <summary>
        /// Each Register method fills one slot and replaces any earlier callback. Unset slots are
        /// skipped.
        /// </summary>
        Action _loading;
        Action<LoginModel> _finishLoading;
        Action _resend;
        Action<LoginModel> _finishResend;

        public ICommand VerifyCommand { get; }
        public ICommand ResendCommand { get; }

        public RegisterConfirmViewModel()
        {
            VerifyCommand = new Command(async () =>
            {
                if (!IsEnabled)
                    return;

                _loading?.Invoke();
                LoginModel result;
                try
                {
                    // A null reply becomes a failure model, so result.Success below is never read
                    // from null.
                    result = await DependencyService.Get<IMDKLDataService>().Verify(EmailAddress, VerificationCode)
                        ?? new LoginModel { Success = false, Message = "Could not verify at the moment, please try again" };

                    if (result.Success)
                    {
                        // If storing throws, the catch below replaces the successful result with
                        // the connection-failure model, so the page is told the verification
                        // failed.
                        await RegisterViewModel.StoreMember(result);
                    }
                }
                catch (Exception)
                {
                    result = new LoginModel { Success = false, Message = "Failed to connect to our server, please try again" };
                }
                _finishLoading?.Invoke(result);
            });

            ResendCommand = new Command(async () =>
            {
                _resend?.Invoke();
                LoginModel result;
                try
                {
                    // This call has no null fallback, so the finish callback gets whatever
                    // ResendVerify returns, null included.
                    result = await DependencyService.Get<IMDKLDataService>().ResendVerify(EmailAddress);
                }
                catch (Exception)
                {
                    result = new LoginModel { Success = false, Message = "Failed to connect to our server, please try again" };
                }
                _finishResend?.Invoke(result);
            });
        }

        public void RegisterLoading(Action loading) => _loading = loading;

        public void RegisterFinishLoading(Action<LoginModel> finishLoading) => _finishLoading = finishLoading;

        public void RegisterResend(Action resend) => _resend = resend;

        public void RegisterFinishResend(Action<LoginModel> finishResend) => _finishResend = finishResend;

        public string EmailAddress
        {
            get => _email;
            // A plain setter: IsEnabled reads only VerificationCode, so changing the email
            // announces nothing else.
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// The property is only stored and announced for the page to show; neither command reads
        /// it.
        /// </summary>
        public string EmailSentText
        {
            get => _emailSentText;
            set => SetProperty(ref _emailSentText, value);
        }

        public string VerificationCode
        {
            get => _code;
            set => SetProperty(ref _code, value, onChanged: () => OnPropertyChanged(nameof(IsEnabled)));
        }

        /// <summary>
        /// A code of only spaces counts as empty, so VerifyCommand does nothing for it.
        /// </summary>
        public bool IsEnabled => !string.IsNullOrWhiteSpace(VerificationCode);

        /// <summary>
        /// The Resend button's colour: the theme's RegisterButtonBG.
        /// </summary>
        public Color RegisterButtonBG => Color.FromHex("#A89968");
    }
}
