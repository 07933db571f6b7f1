using Xamarin.Forms;

namespace DrareVia.CustomControls
{
    /// <summary>
    /// Date picker for an optional date: a null bound date cannot be converted to Date, so the
    /// binding leaves the picker as it is and the source stays null until a date is picked.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
    }
}
