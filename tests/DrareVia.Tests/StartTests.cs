/*
 * Checks which page a start lands on. With empty storage it shows the tour, then the login choice
 * after Skip. Started from a signed-in member's saved device data, it goes straight to the tab bar
 * with Home marked. On iOS the login choice also offers a store finder.
 */
using System;
using Xamarin.Forms;
using Xunit;

namespace DrareVia.Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptyStorageShowsTheTourThenTheLoginChoiceAndAStoredMemberTheTabs()
        {
            string storage;
            using (var session = new Session())
            {
                Assert.Contains("=== AppTour ===", session.Output);
                Assert.Contains("<Skip>", session.Output);

                session.Run("scroll 1 3", "tap Skip");
                Assert.Contains("=== LoginSelectionPage ===", session.Output);
                Assert.Contains("<Sign in with email>", session.Output);
                Assert.Contains("Register here", session.Output);
                // Without the iOS platform, the login choice has no store finder.
                Assert.DoesNotContain("Find a Store", session.Output);

                // Skip has opened the login choice, so reaching the last tile opens no second one.
                session.Run("wait 3");
                Assert.Equal(2, Application.Current.MainPage.Navigation.NavigationStack.Count);

                session.SignIn("sam@example.com");
                // The device data is read after sign-in, so the next session starts as that member
                // and logs the user change during startup.
                storage = Environment.GetEnvironmentVariable("DEVICE_DATA");
            }

            using (var session = new Session("DEVICE_DATA=" + storage))
            {
                Assert.Contains("[braze] ChangeUser 1001", session.Output);
                Assert.Contains("tabs: [", session.Output);
                Assert.Contains("Home*", session.Output);
            }
        }

        [Fact]
        public void OnIOSTheLoginChoiceAlsoFindsAStore()
        {
            using var session = new Session("DEVICE_PLATFORM=iOS");
            session.Run("tap Skip");
            Assert.Contains("<Find a Store>", session.Output);
        }
    }
}
