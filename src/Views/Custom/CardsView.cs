using Xamarin.Forms;

namespace DrareVia.Views.Custom
{
    /// <summary>
    /// The view whose cards a card processor handles.
    /// </summary>
    public class CardsView : ContentView
    {
    }
}
