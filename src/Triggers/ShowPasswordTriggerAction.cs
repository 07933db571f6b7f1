/*
 * Trigger action for an image button that swaps the button's icon between two configured sources
 * each time it fires. It also flips HidePassword and raises PropertyChanged only when the value
 * actually changes, so anything bound to that property can follow the shown or hidden state.
 */
using Xamarin.Forms;
using System.ComponentModel;

namespace DrareVia.Triggers
{
    public class ShowPasswordTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        private bool _hidePassword= true;

        public string ShowIcon { get; set; }
        public string HideIcon { get; set; }
        public bool HidePassword
        {
            get { return _hidePassword; }
            set
            {
                if (value != _hidePassword)
                {
                    _hidePassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HidePassword"));
                }
            }
        }

        protected override void Invoke(ImageButton sender)
        {
            // The icon is picked from the state before the flip: while the password is hidden the
            // button gets ShowIcon, and after that the state becomes shown.
            sender.Source = HidePassword? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
