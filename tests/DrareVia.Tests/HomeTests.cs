/*
 * Checks the home tab of a signed-in member: the greeting, the balance and the VIP header and
 * number. It checks that each kind of home card opens what it should: a promo detail with an
 * outside link, a page that stays open over a web view, or the Scan tab. It also checks that the
 * balance is asked for each member rather than carried over from the last one. With nothing
 * stored, the view model must start with a zero balance card and show terms only on promos that
 * have them.
 */
using System.Threading.Tasks;
using DrareVia.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace DrareVia.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheBalanceAndCardsAndEachCardOpensItsDetail()
        {
            using var s = new Session();
            s.SignIn("vivian@example.com");
            // The greeting follows the clock, so either wording is accepted.
            Assert.Matches("Good (morning|afternoon), Vivian", s.Output);
            Assert.Contains("55.00", s.Output);
            Assert.Contains("VIP10001", s.Output);
            Assert.Contains("(image ic_lantalia_vip_club_header)", s.Output);
            Assert.Contains("<See the menu>", s.Output);

            s.Run("tap " + s.Number("(image https://example.com/cards/double-rewards.jpg)"));
            Assert.Contains("[braze] LogContentCardClicked home-double-rewards", s.Output);
            Assert.Contains("=== modal PromoDetailPage ===", s.Output);
            Assert.Contains("Members only.", s.Output);
            s.Run("tap Find out more");
            Assert.Contains("[browser] https://example.com/offers/double-rewards", s.Output);
            Assert.Contains("=== HomeContentPage ===", s.Output);

            // A card that opens in a web view keeps its page open; Close closes it.
            s.Run("tap See the menu", "tap See the menu");
            Assert.Contains("[browser] https://example.com/menu", s.Output);
            Assert.Contains("=== modal PromoDetailPage ===", s.Output);
            s.Run("tap Close");
            Assert.Contains("=== HomeContentPage ===", s.Output);

            // The starburst card leads to the Scan tab, and so does the Scan Barcode button after
            // returning Home.
            s.Run("tap " + s.Number("(image starburst)"));
            Assert.Contains("=== ScanPage ===", s.Output);
            s.Run("tap Home", "tap Scan Barcode");
            Assert.Contains("=== ScanPage ===", s.Output);
        }

        [Fact]
        public async Task HomeAsksTheServiceForTheSignedInMembersBalance()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            // A stale POINTS value is stored before Home is shown again; Home must show the 46.00
            // it is given, not this 10.
            await SecureStorage.SetAsync("POINTS", "10");
            s.Run("tap Scan", "tap Home");
            Assert.Contains("46.00", s.Output);

            // Another member signing in on the same phone gets their own balance, not the last one's.
            s.Run("link lantalia://clear", "tap Sign in with email", "type 1 vivian@example.com", "type 2 password", "tap Login", "wait 2.5");
            Assert.Contains("55.00", s.Output);
            // After the switch, the stored WALLET must be Vivian's value.
            Assert.Equal("12.5", await SecureStorage.GetAsync("WALLET"));
        }

        [Fact]
        public async Task NothingStoredShowsZeroAndAPromoShowsTermsOnlyWhenItHasThem()
        {
            using var s = new Session();
            // No one signs in here, so storage holds nothing and the view model is driven
            // directly.
            var home = new HomeViewModel();
            await home.Refresh();
            await home.UpdateBalanceValue();
            // Four cards come back, and the first is the balance card, which shows 0.00 when
            // nothing is stored.
            Assert.True(home.Cards[0].IsRewardsBalanceCard);
            Assert.Equal("0.00", home.Cards[0].Title);
            Assert.Equal(4, home.Cards.Count);

            // The fourth card has no terms and the second has them, so ShowTerms depends on the
            // card having terms.
            var plain = new PromoCardViewModel(home.Cards[3]);
            Assert.False(plain.ShowTerms);
            Assert.True(new PromoCardViewModel(home.Cards[1]).ShowTerms);
        }
    }
}
