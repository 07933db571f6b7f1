using Xamarin.Forms;

namespace DrareVia.Effects
{
    /// <summary>
    /// Asks the platform to shrink a label's font so its text fits; resolved by the platform
    /// effect registered as "DrareVia.AdjustsFontSizeEffect".
    /// </summary>
    public class AdjustsFontSizeEffect : RoutingEffect
    {
        public AdjustsFontSizeEffect() : base("DrareVia.AdjustsFontSizeEffect")
        {
        }
    }
}
