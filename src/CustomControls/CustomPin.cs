/*
 * A map pin that also carries a Name string alongside Pin's properties.
 */
using Xamarin.Forms.Maps;

namespace DrareVia.CustomControls
{
    public class CustomPin : Pin
    {
        public string Name { get; set; }
    }
}
