/*
 * Runs the app through a Session on the coupon tab. It checks that each coupon card shown logs an
 * impression and that a refresh asks the marketing service again with invalidate set. It checks
 * that tapping a coupon opens its detail with the expiry, barcode and terms while the brightness
 * goes to full and back. It also checks that a coupon with a hidden barcode can lead to the Scan
 * tab, and that with no coupons a placeholder replaces the list.
 */
using System.IO;
using Xunit;

namespace DrareVia.Tests
{
    public class CouponTests
    {
        [Fact]
        public void CouponsShowRefreshAndOpenTheirDetailWhichClosesBothWays()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            s.Run("tap Coupon");
            Assert.Contains("[braze] LogContentCardImpression coupon-free-coffee", s.Output);
            Assert.Contains("[braze] LogContentCardImpression coupon-five-off", s.Output);

            s.Run("refresh");
            // The stub prints the invalidate flag it gets, so True here shows the refresh asked
            // for fresh cards rather than the first load's.
            Assert.Contains("[braze] GetCouponContentCards True", s.Output);
            Assert.DoesNotContain("refreshing", s.Output);

            s.Run("tap " + s.Number("Free coffee with any breakfast"));
            Assert.Contains("[braze] LogContentCardClicked coupon-free-coffee", s.Output);
            Assert.Contains("=== modal CouponDetailPage ===", s.Output);
            Assert.Contains("30/06/2026", s.Output);
            // The barcode appears as a row of block characters with its value, 9300601123456, on
            // the next line; the pattern allows only those block shapes and spaces in the row.
            Assert.Matches(@"█[ ▐▌█]+\n\s*9300601123456", s.Output);
            Assert.Contains("One coupon per member per visit.", s.Output);
            // SetBrightness clamps the factor to 0 to 1 and prints it as a percentage, so a full
            // factor of 1 prints as 100.
            Assert.Contains("[brightness] set 100", s.Output);
            s.Run("tap Close");
            // Closing the detail has to call ResetBrightness, which puts back the last sampled
            // level instead of leaving the screen at full.
            Assert.Contains("[brightness] reset", s.Output);
            Assert.Contains("=== CouponPage ===", s.Output);

            // This coupon hides its barcode; Scan Rewards closes it and shows the Scan tab.
            s.Run("tap Show code");
            Assert.Contains("=== modal CouponDetailPage ===", s.Output);
            // The hidden barcode's value must not appear anywhere in the output.
            Assert.DoesNotContain("9300601654321", s.Output);
            s.Run("tap Scan Rewards");
            Assert.Contains("=== ScanPage ===", s.Output);
        }

        [Fact]
        public void WithoutCouponsThePlaceholderShows()
        {
            var cards = Path.GetTempFileName();
            // Json.NET matches contentCards to ContentCards, and with couponCards absent CardFile
            // keeps its empty default list, so the coupon tab gets no coupons at all.
            File.WriteAllText(cards, "{\"contentCards\": []}");
            using var s = new Session("BRAZE_CARDS=" + cards);
            s.SignIn("sam@example.com");
            // Run takes several steps in one call and carries them out in order.
            s.Run("tap Coupon", "refresh");
            Assert.Contains("Pull down on the screen to refresh coupons.", s.Output);
            Assert.DoesNotContain("refreshing", s.Output);
        }
    }
}
