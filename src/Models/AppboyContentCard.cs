/*
 * Represents one content card for display. It combines fixed fields that callers set with values
 * read on demand from the Attributes dictionary. Each attribute-backed property first checks that
 * Attributes is non-null and holds its key, and returns a default otherwise, so a card with no
 * attributes still yields usable values. Layout flags and colours sit alongside the
 * attribute-derived positions that decide how the card is drawn.
 */
using System;
using System.Collections.Generic;
using MvvmHelpers;

namespace DrareVia.Models
{

    public class AppboyContentCard : BaseViewModel
    {
        public AppboyContentCard()
        {

        }
        public string Id { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public Dictionary<string, string> Attributes { get; set; }

        /// <summary>
        /// Fallback for Priority, returned only when no parseable "priority" attribute exists.
        /// </summary>
        int _priority;
        public int Priority { get {                
                int p;                
                // A parseable attribute overrides the setter. With Attributes["priority"] = "3",
                // the getter returns 3 even after Priority = 5. A value like "high" fails
                // TryParse, so 5 comes back.
                if (Attributes != null && Attributes.ContainsKey("priority") && int.TryParse(Attributes["priority"], out p)) {
                    return p;
                } else {
                    return _priority;
                }
            }
            set {
                _priority = value;
            }
         }

         

        /// <summary>
        /// True only when the offerLabel, couponLabel and couponCode keys are all present. Their
        /// values are not checked, so empty strings still count.
        /// </summary>
        public bool IsFullCodeDetailsReady {
            get {
                if (Attributes != null && Attributes.ContainsKey("offerLabel") && Attributes.ContainsKey("couponLabel") && Attributes.ContainsKey("couponCode")) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Card-type flags are plain stored values, set independently of the attributes.
        /// </summary>
        public bool IsRewardsBalanceCard { get; set; }
        public bool IsImageCard { get; set; }
        public bool IsCaptionedImageCard { get; set; }

        /// <summary>
        /// imageLocation is lower-cased before comparing, so "Left" or "LEFT" match. For one value
        /// at most one of the left, bottom and top flags is true, and all are false when the key is
        /// absent or holds another word.
        /// </summary>
        public bool IsLeftImage {
            get {
                if (Attributes != null && Attributes.ContainsKey("imageLocation") && Attributes["imageLocation"].ToLower() == "left") {
                    return true;
                }
                return false;
            }
        }

        public bool IsBottomImage {
            get {
                if (Attributes != null && Attributes.ContainsKey("imageLocation") && Attributes["imageLocation"].ToLower() == "bottom") {
                    return true;
                }
                return false;
            }
        }

        public bool IsTopImage {
            get {
                if (Attributes != null && Attributes.ContainsKey("imageLocation") && Attributes["imageLocation"].ToLower() == "top") {
                    return true;
                }
                return false;
            }
        } 

        public bool IsTextOnlyCard { get; set; }
        public string LinkUrl { get; set; }
        public bool OpensInWebView { get; set; }
        public string BarCode { get; set; } = null;

        public System.Drawing.Color BGColor { get; set; }
        public System.Drawing.Color TextGBColor { get; set; }
        public Xamarin.Forms.FormattedString TextFormat { get; set; }
        public bool IsVIP { get; set; }
        public string VIPNumber { get; set; }
        public string Expires { get; set; }
        public int RewardCardHeight { get; set; }
        public Xamarin.Forms.Thickness ImageMargin { get; set; }
        public Xamarin.Forms.Thickness ButtonMargin { get; set; }

        /// <summary>
        /// Falls back to "View" when the card carries no buttonLabel attribute.
        /// </summary>
        public string ButtonLabel
        {
            get
            {
                if (Attributes != null && Attributes.ContainsKey("buttonLabel"))
                {
                    return Attributes["buttonLabel"];
                }
                else
                {
                    return "View";
                }
            }
        }

        /// <summary>
        /// Gives an empty string, not null, when there is no terms attribute.
        /// </summary>
        public string Terms
        {
            get
            {
                if (Attributes != null && Attributes.ContainsKey("terms"))
                {
                    return Attributes["terms"];
                }
                else
                {
                    return "";
                }
            }
        }

    }

}
