// Stands in for Xamarin.Forms.Maps' Pin, PinType and PinClickedEventArgs: a marker on the map that the
// phone taps through SendMarkerClick.
using System;

namespace Xamarin.Forms.Maps
{
    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        public string Label
        {
            get => (string)this.GetValue(LabelProperty);
            set => this.SetValue(LabelProperty, value);
        }

        public Position Position
        {
            get => (Position)this.GetValue(PositionProperty);
            set => this.SetValue(PositionProperty, value);
        }

        public PinType Type
        {
            get => (PinType)this.GetValue(TypeProperty);
            set => this.SetValue(TypeProperty, value);
        }

        /// <summary>The person tapped the marker; returns whether a handler asked to hide the info window.</summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            this.MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }
}
