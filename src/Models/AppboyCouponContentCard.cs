/*
 * Extends the content card with coupon and offer labels read from its attributes. It adds
 * placeholder flags and a method that reports an impression through the platform delegate resolved
 * from Xamarin.Forms' DependencyService.
 */
using Xamarin.Forms;

namespace DrareVia.Models
{
    public class AppboyCouponContentCard : AppboyContentCard
    {
        public AppboyCouponContentCard()
        {

        }
        /// <summary>
        /// Resolves the delegate on every call and forwards the id argument as given, rather than
        /// this card's own Id.
        /// </summary>
        public void LogImpression(string id)
        {
            DependencyService.Get<DrareVia.Services.IAppboyPlatformDelegate>().LogContentCardImpression(id);
        }
        public string CouponLabel
        {
            get
            {
                if (Attributes != null && Attributes.ContainsKey("couponLabel"))
                {
                    return Attributes["couponLabel"];
                }
                else
                {
                    return "";
                }
            }
        }
        public string OfferLabel
        {
            get
            {
                if (Attributes != null && Attributes.ContainsKey("offerLabel"))
                {
                    return Attributes["offerLabel"];
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns true when the attributes hold no hideBarCode key and false when the key exists,
        /// whatever its value.
        /// </summary>
        public bool HideBarcode {
            get {
                if (Attributes != null && Attributes.ContainsKey("hideBarCode")) {                    
                    return false;
                } else {
                    return true;
                }
            }
        }

        public bool IsPlaceholder {get;set;}

        /// <summary>
        /// Always the inverse of IsPlaceholder, with no setter of its own.
        /// </summary>
        public bool IsNotPlaceholder {get{return !IsPlaceholder;}}
        
    }
}
