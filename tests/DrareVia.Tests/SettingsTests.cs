/*
 * Tests the settings modal: the member details and links it shows, and pages opened in the browser
 * with a hand-off code. Logging out must clear stored data, so a new session started from the
 * saved device data shows the tour again.
 */
using System;
using Xunit;

namespace DrareVia.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsShowTheMemberAndOpenThePortalWithAHandOffCode()
        {
            using var s = new Session();
            s.SignIn("vivian@example.com");
            // The hand-off code is cleared first, so Change Password must obtain a fresh one; the
            // link carries it as 24 uppercase hex digits.
            App.Handoff = string.Empty;
            s.Run("tap Scan", "tap SettingsIcon.png");
            Assert.Contains("=== modal SettingsPage ===", s.Output);
            Assert.Contains("Vivian Lee\nVIP Number:\nVIP10001\nMembership Type:\nVIP Annual\nRenewal Date:\n31/03/2030\n", s.Output);
            Assert.Contains("[10] Privacy Policy", s.Output);
            Assert.Contains("Version: ", s.Output);

            s.Run("tap Privacy Policy");
            Assert.Contains("[browser] https://www.rewards.example/privacy-policy/", s.Output);
            s.Run("tap Change Password");
            Assert.Matches(@"\[browser\] https://accounts.rewards.example/Login/FromApp\?id=[0-9A-F]{24}&redirect=password\n", s.Output);

            s.Run("tap Close");
            Assert.Contains("=== ScanPage ===", s.Output);
        }

        [Fact]
        public void LogoutClearsThePhoneSoTheNextStartShowsTheTour()
        {
            string storage;
            using (var s = new Session())
            {
                s.SignIn("sam@example.com");
                s.Run("tap Locate", "tap SettingsIcon.png");
                // A member without VIP shows no VIP details.
                Assert.DoesNotContain("VIP Number:", s.Output);
                s.Run("tap Logout");
                Assert.Contains("=== LoginSelectionPage ===", s.Output);
                // The device data left after logout is passed to a new session, which then starts
                // on the same storage.
                storage = Environment.GetEnvironmentVariable("DEVICE_DATA");
            }

            using (var s = new Session("DEVICE_DATA=" + storage))
                Assert.Contains("=== AppTour ===", s.Output);
        }
    }
}
