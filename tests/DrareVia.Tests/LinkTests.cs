using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace DrareVia.Tests
{
    public class LinkTests
    {
        [Fact]
        public void LinksSwitchTabsAskForLocationAndClearSignsOut()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            s.Run("link lantalia://coupon");
            // The star marks the tab the link selected.
            Assert.Contains("Coupon*", s.Output);
            s.Run("link lantalia://store");
            Assert.Contains("Locate*", s.Output);
            s.Run("link lantalia://scan");
            Assert.Contains("Scan*", s.Output);
            s.Run("link lantalia://pushprime");
            Assert.Contains("Scan*", s.Output);
            s.Run("link lantalia://locationprime");
            Assert.Contains("[permission] location while in use: Granted", s.Output);

            s.Run("link lantalia://clear");
            Assert.Contains("=== LoginSelectionPage ===", s.Output);
            // Result does not block here, because the stub's GetAsync returns an already finished
            // Task.
            Assert.Null(SecureStorage.GetAsync("Email").Result);
        }

        [Fact]
        public void PortalLinkOpensThePortalWithAHandOffCodeAndTheEscapedCoupon()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            s.Run("link lantalia://portal");
            // With no path after portal, the URL ends right after couponcode=, and id must be
            // exactly 24 upper-case hex digits.
            Assert.Matches(@"\[browser\] https://accounts.loyalty-portal.example/Login/FromApp\?id=[0-9A-F]{24}&redirect=coupon&couponcode=\n", s.Output);
            s.Run("link lantalia://portal/offer/SAVE 10%&more");
            // The path SAVE 10%&more is escaped to SAVE%2010%25%26more: the space becomes %20, the
            // percent sign %25 and the ampersand %26, so the ampersand is not read as a new query
            // field.
            Assert.Matches(@"FromApp\?id=[0-9A-F]{24}&redirect=coupon&couponcode=SAVE%2010%25%26more\n", s.Output);
        }

        [Fact]
        public async Task VipLinkRefreshesTheStatusFromTheServiceAndHomeShowsIt()
        {
            string storage;
            using (var s = new Session())
            {
                s.SignIn("vivian@example.com");
                // DEVICE_DATA is read while the first session is open, so the second session can
                // reopen the same storage.
                storage = Environment.GetEnvironmentVariable("DEVICE_DATA");
            }

            // Vivian signed in before her VIP membership reached her account.
            await SecureStorage.SetAsync("VIP", "False");
            await SecureStorage.SetAsync("VIPNumber", "");
            // The second session starts on the storage changed above, so Home first shows no VIP
            // number until the vip link fetches it.
            using (var s = new Session("DEVICE_DATA=" + storage))
            {
                Assert.DoesNotContain("VIP10001", s.Output);
                s.Run("link lantalia://vip");
                Assert.Contains("(image ic_lantalia_vip_club_header)", s.Output);
                Assert.Contains("VIP10001", s.Output);
                Assert.Equal("True", await SecureStorage.GetAsync("VIP"));
            }
        }
    }
}
