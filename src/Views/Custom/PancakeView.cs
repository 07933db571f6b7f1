/*
 * Stores how the panel should look as bindable properties, and turns taps into a Clicked event
 * through one TapGestureRecognizer. That recognizer sits in GestureRecognizers only while
 * IsClickable is true and at least one handler is attached. Adding or removing a Clicked handler
 * and changing IsClickable all end in UpdateTap, so the recognizer follows whichever of them
 * changed last.
 */
using System;
using Xamarin.Forms;

namespace DrareVia.Views.Custom
{
    /// <summary>
    /// Content panel with rounded corners, a border and a shadow for the platform to draw.
    /// Clicked is raised when it is tapped: it takes a tap while IsClickable (the default) and
    /// a Clicked handler is attached.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(int), typeof(PancakeView), 0);

        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(PancakeView), false);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(PancakeView), 0f);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PancakeView), Color.Default);

        /// <summary>
        /// The callback runs only when the value really changes. With the default of true, a view
        /// starts taking taps as soon as its first Clicked handler is added.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(PancakeView), true, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((PancakeView)bindable).UpdateTap();
        });

        /// <summary>
        /// One recognizer lives as long as the view, so UpdateTap can test for, add and remove the
        /// same instance.
        /// </summary>
        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();

        private EventHandler _clicked;

        public PancakeView()
        {
            // _clicked is read at tap time, so handlers added later are reached without
            // subscribing again. The sender is the view, not the recognizer.
            _tap.Tapped += (sender, e) => _clicked?.Invoke(this, e);
        }

        public event EventHandler Clicked
        {
            add
            {
                _clicked += value;
                // UpdateTap runs after every add, so the recognizer is attached the moment the
                // first handler arrives.
                UpdateTap();
            }
            remove
            {
                _clicked -= value;
                // Once the last handler is removed, _clicked is null and UpdateTap takes the
                // recognizer off again.
                UpdateTap();
            }
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public int Elevation
        {
            get => (int)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public float BorderThickness
        {
            get => (float)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool IsClickable
        {
            get => (bool)GetValue(IsClickableProperty);
            set => SetValue(IsClickableProperty, value);
        }

        private void UpdateTap()
        {
            // Both conditions must hold. IsClickable true with no handler, or a handler with
            // IsClickable false, each gives false and detaches the recognizer.
            var clickable = IsClickable && _clicked != null;
            // The Contains check keeps the recognizer in the list at most once when several
            // handlers are added one after another.
            if (clickable && !GestureRecognizers.Contains(_tap))
            {
                GestureRecognizers.Add(_tap);
            }
            else if (!clickable)
            {
                // Collection Remove returns false for an item that is not there, so this branch
                // needs no Contains check.
                GestureRecognizers.Remove(_tap);
            }
        }
    }
}
