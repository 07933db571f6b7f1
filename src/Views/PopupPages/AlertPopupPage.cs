/*
 * Shows a popup alert with a header, a description and accept and no buttons, whose texts and
 * accept-button visibility live in bindable properties and are copied onto named controls from the
 * page's markup. Each CLR setter stores the value with SetValue and then writes it to its control,
 * while each bindable property's change callback calls that same setter, so values set in code or
 * through a binding both reach the control. The tap handler raises AcceptTapped, and the back
 * handler closes the popup through the Rg.Plugins.Popup navigation extension.
 */
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
using Rg.Plugins.Popup.Extensions;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrareVia.Views.PopupPages
{
    public partial class AlertPopupPage
    {
        public AlertPopupPage()
        {
            // Must run before any setter below, because the setters write to controls that this
            // call creates.
            InitializeComponent();
        }

        /// <summary>
        /// Raised by the tap handler with the tap's original EventArgs; a caller subscribes to
        /// learn that the accept action was chosen.
        /// </summary>
        public event EventHandler AcceptTapped;

        public string AcceptButtonText
        {
            get => (string)GetValue(AcceptButtonProperty);

            set
            {
                // Setting a new value fires the change callback, which calls this setter again;
                // that second SetValue sees an equal value and raises no change, so the loop stops
                // after one repeat.
                SetValue(AcceptButtonProperty, value);
                AcceptButton.Text = value;
            }
        }

        public bool AcceptButtonVisible
        {
            get => (bool)GetValue(AcceptButtonVisibleProperty);

            set
            {
                SetValue(AcceptButtonVisibleProperty, value);
                // Hides or shows the whole layout around the button, not just the button itself.
                AcceptButtonLayout.IsVisible = value;
            }
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderProperty);

            set
            {
                SetValue(HeaderProperty, value);
                Header.Text = value;
            }
        }

        public string DescriptionText
        {
            get => (string)GetValue(DescriptionProperty);

            set
            {
                SetValue(DescriptionProperty, value);
                Desctription.Text = value;
            }
        }

        public string NoButtonText
        {
            get => (string)GetValue(NoButtonProperty);

            set
            {
                SetValue(NoButtonProperty, value);
                NoButton.Text = value;
            }
        }

        private void BackButtonClick(object sender, EventArgs e)
        {
            // Passing true animates the removal of the top popup.
            Navigation.PopPopupAsync(true);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // With no subscribers the null-conditional call does nothing.
            AcceptTapped?.Invoke(this, e);
        }

        /// <summary>
        /// Defaults such as "Yes" don't fire the callback, so the control keeps its markup text
        /// until a value is actually set.
        /// </summary>
        public static BindableProperty AcceptButtonProperty = BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(AlertPopupPage), "Yes", BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((AlertPopupPage)bindable).AcceptButtonText = newValue?.ToString();
        });

        public static BindableProperty AcceptButtonVisibleProperty = BindableProperty.Create(nameof(AcceptButtonVisible), typeof(bool), typeof(AlertPopupPage), true, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((AlertPopupPage)bindable).AcceptButtonVisible = (bool)newValue;
        });

        public static BindableProperty HeaderProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(AlertPopupPage), string.Empty, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((AlertPopupPage)bindable).HeaderText = newValue?.ToString();
        });

        public static BindableProperty DescriptionProperty = BindableProperty.Create(nameof(DescriptionText), typeof(string), typeof(AlertPopupPage), string.Empty, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((AlertPopupPage)bindable).DescriptionText = newValue?.ToString();
        });

        public static BindableProperty NoButtonProperty = BindableProperty.Create(nameof(NoButtonText), typeof(string), typeof(AlertPopupPage), "No", BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((AlertPopupPage)bindable).NoButtonText = newValue?.ToString();
        });

        /// <summary>
        /// Has no change callback, so this property and its parameter only hold values for bindings
        /// and are not read anywhere in this class.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(AlertPopupPage), null, BindingMode.OneWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(AlertPopupPage), null, BindingMode.OneWay);
    }
}
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
