// Stands in for Rg.Plugins.Popup's ScaleAnimation: the settings of a popup's show/hide animation.
// Popups here appear and go at once, so the settings are only kept.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; }

        public Easing EasingOut { get; set; }

        public bool HasBackgroundAnimation { get; set; }

        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public double ScaleIn { get; set; }

        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
