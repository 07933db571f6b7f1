// Stands in for Rg.Plugins.Popup's PopupPage: a page shown on top of the app through PopupNavigation.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public ScaleAnimation Animation { get; set; }
    }
}
