/*
 * Checks Facebook sign-in from start to finish. A session whose FACEBOOK_PROFILE points at a stub
 * profile taps through the tour. The test then expects the Braze user details, the welcome page
 * and the stored email, and shows the tabs after a "wait 2.5".
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace DrareVia.Tests
{
    public class FacebookTests
    {
        [Fact]
        public async Task FacebookSignInRegistersTheAccountWelcomesItAndShowsTheTabs()
        {
            // The five parent steps lead from the test binary folder up to the folder that holds
            // stubs, so a change in the output folder depth breaks this path.
            var profile = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Plugin.FacebookClient/profile.json"));
            using var s = new Session("FACEBOOK_PROFILE=" + profile);
            s.Run("tap Skip", "tap Continue with Facebook");
            Assert.Contains("[braze] SetUserDetails sam.facebook@example.com Sam Whitfield", s.Output);
            Assert.Contains("=== WelcomeUserPage ===\n(image LANTALIAIcon)\nWelcome,\nSam", s.Output);
            Assert.Equal("sam.facebook@example.com", await SecureStorage.GetAsync("Email"));

            // The tabs are checked only after this wait, the same one that Session.SignIn ends
            // with.
            s.Run("wait 2.5");
            Assert.Contains("tabs: [", s.Output);
        }
    }
}
