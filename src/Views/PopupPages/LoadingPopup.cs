using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DrareVia.Views.PopupPages
{
    /// <summary>
    /// Spinner shown over the page while a call runs; the caller pops it, so a tap on the
    /// background does not close it.
    /// </summary>
    public class LoadingPopup : PopupPage
    {
        public LoadingPopup()
        {
            CloseWhenBackgroundIsClicked = false;
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
