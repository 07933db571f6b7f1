/*
 * View model for the prompt shown when a VIP membership is found under a different email address.
 * Init has to be called with the lookup result: it stores the existing address and builds the
 * message text. KeepCommand wraps a ResendVerify call for the stored address between the start and
 * end callbacks, then runs the keep callback. UpdateCommand only runs the update callback.
 */
using System;
using MvvmHelpers;
using Xamarin.Forms;
using System.Windows.Input;
using DrareVia.Views;
using DrareVia.Services;
using DrareVia.Models;

namespace DrareVia.ViewModels
{
    public class VIPIssueFoundViewModel: BaseViewModel
    {
        private string emailManageText;

        public ICommand KeepCommand { get; set; }
        public ICommand UpdateCommand { get; set; }

        public Action _keepAction;
        public Action _updateAction;

        public Action _startSend;
        public Action _endSend;

        /// <summary>
        /// Stays empty until Init runs, so running KeepCommand before Init resends for an empty
        /// address.
        /// </summary>
        private string existingEmail = string.Empty;
        private IMDKLDataService _dorrevioAPI;

        public VIPIssueFoundViewModel()
        {
            // The data service is taken from DependencyService's global instance.
            _dorrevioAPI = DependencyService.Get<IMDKLDataService>(DependencyFetchTarget.GlobalInstance);

            KeepCommand = new Command<RegisterViewModel>(async (RegisterViewModel) =>
            {
                if(_startSend != null)
                {
                    _startSend.Invoke();
                }

                try
                {
                    await _dorrevioAPI.ResendVerify(existingEmail);
                }catch(Exception)
                {
                }

                // This is reached whether or not ResendVerify threw, because its exceptions are
                // discarded; the end callback always runs before the keep callback.
                if (_endSend != null)
                {
                    _endSend.Invoke();
                }

                if (_keepAction != null)
                {
                    _keepAction.Invoke();
                }
            });

            UpdateCommand = new Command<RegisterViewModel>((RegisterViewModel) =>
            {
                if(_updateAction != null)
                {
                    _updateAction.Invoke();
                }
            });
        }

        public void Init(LoginModel lm)
        {
            existingEmail = lm.EmailAddress;
            // The text shows the masked address, while the full address is kept only in
            // existingEmail for the resend.
            EmailManageText = $"We’ve found your VIP membership, but your email address isn’t the one we have on record:\u200B\n{lm.MaskedEmail}\nWould you like to\u200B:";
            // Both commands are announced again so that bindings re-read them after Init.
            OnPropertyChanged("KeepCommand");
            OnPropertyChanged("UpdateCommand");
        }

        public void RegisterKeepAction(Action keep)
        {
            _keepAction = keep;
        }

        public void RegisterUpdateAction(Action update)
        {
            _updateAction = update;
        }

        public void RegisterStartSendAction(Action start)
        {
            _startSend = start;
        }

        public void RegisterEndSendAction(Action end)
        {
            _endSend = end;
        }

        public string EmailManageText
        {
            get => emailManageText;
            set => SetProperty(ref emailManageText, value);
        }
    }
}
