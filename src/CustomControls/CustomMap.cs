using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace DrareVia.CustomControls
{
    /// <summary>
    /// A map that also lists its pins as CustomPins for a platform renderer to draw.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
    }
}
