using Xamarin.Forms;

namespace DrareVia.Effects
{
    public enum AutofillContentType
    {
        Username,
        Password
    }

    /// <summary>
    /// Tells the platform's password manager what an entry holds; resolved by the platform effect
    /// registered as "DrareVia.AutofillEffect".
    /// </summary>
    public class AutofillEffect : RoutingEffect
    {
        public AutofillEffect() : base("DrareVia.AutofillEffect")
        {
        }

        public AutofillContentType Type { get; set; }
    }
}
