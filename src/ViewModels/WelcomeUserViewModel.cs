/*
 * View model for a welcome screen. It holds a fixed message given to the constructor and exposes
 * the first name read from App. Its ContinueCommand only invokes the callback registered through
 * RegisterAction, if any.
 */
using System;
using MvvmHelpers;
using Xamarin.Forms;
using System.Windows.Input;
using DrareVia.Views;

namespace DrareVia.ViewModels
{
    public class WelcomeUserViewModel : BaseViewModel
    {
        private string _welcomeMsg;
        public ICommand ContinueCommand { get; set; }

        private Action _finishAnimation { get; set; }
        public WelcomeUserViewModel(string msg)
        {
            _welcomeMsg = msg;

            // The command parameter is ignored.
            ContinueCommand = new Command<RegisterViewModel>(async (RegisterViewModel) =>
            {
                if(_finishAnimation != null)
                {
                    _finishAnimation.Invoke();
                }
            });
        }

        /// <summary>
        /// Registering again replaces the earlier callback.
        /// </summary>
        public void RegisterAction(Action finish)
        {
            _finishAnimation = finish;
        }

        public string FirstName => App.FirstName;
        public string WelcomeMessage => _welcomeMsg;
    }
}
