using DrareVia.Models;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    /// <summary>
    /// Shows one content card on the promo detail page.
    /// </summary>
    public class PromoCardViewModel : BaseViewModel
    {
        public PromoCardViewModel(AppboyContentCard card)
        {
            Title = card.Title;
            Description = card.Description;
            ImageUrl = card.ImageUrl;
            Terms = card.Terms;
            ButtonLabel = card.ButtonLabel;
        }

        public string Description { get; }

        public string ImageUrl { get; }

        public string Terms { get; }

        public string ButtonLabel { get; }

        public bool ShowTerms => !string.IsNullOrEmpty(Terms);

        /// <summary>
        /// Long titles get a smaller font so they fit the page width.
        /// </summary>
        public double TitleSize => Title != null && Title.Length > 30 ? 20 : 26;

        public string LANTALIAHeader => App.IsVIP ? (Device.RuntimePlatform == "Android" ? "ic_lantalia_vip_club_header" : "VIPClub") : "LANTALIAHeader";
    }
}
