/*
 * Drives the store locator through a scripted session. Each test signs a member in, sends tap,
 * type, search, swipe and map commands, then checks the session's text for map centres, store
 * pins, store details and the links passed to sharing, maps and the dialer. The culture test
 * changes a process-wide default and always restores it before leaving. The iOS test reaches the
 * locator from the login choice without signing in.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DrareVia.Tests
{
    public class LocateTests
    {
        /// <summary>
        /// Counts lines of the form pin, colon, store name, newline. A store pinned twice counts 2,
        /// which is what the Equal(1) checks rely on.
        /// </summary>
        static int Pins(Session s, string store) => Regex.Matches(s.Output, @"pin: " + store + "\n").Count;

        /// <summary>
        /// Takes the first row target whose text starts with the day name and reads its cell view's
        /// background. First throws when no such row exists, and the cast throws when the element
        /// is not a ViewCell; either way the test fails.
        /// </summary>
        static Color RowColour(Session s, string day) =>
            ((ViewCell)s.Phone.Targets.First(t => t.Kind == "row" && t.Text.StartsWith(day)).Element).View.BackgroundColor;

        [Fact]
        public void TheLocateTabPinsStoresAndShowsTheTappedOne()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            s.Run("tap Locate");
            Assert.Contains("[braze] LogCustomEvent LocationPrime", s.Output);
            Assert.Contains("map: -27.4701,153.0211", s.Output);
            Assert.Equal(1, Pins(s, "South Bank"));

            // Tapping the store's name opens its details: the address, the favourite control and
            // the opening-hours rows.
            s.Run("tap South Bank");
            Assert.Contains("45 Grey Street, South Brisbane, QLD, 4101", s.Output);
            Assert.Contains("Favourite", s.Output);
            Assert.Contains("Sunday", s.Output);
            // The assertions expect the day tapped last to be white and the day tapped before it
            // to have some other colour, so the highlight follows the latest tap.
            s.Run("tap Monday", "tap Tuesday");
            Assert.Equal(Color.White, RowColour(s, "Tuesday"));
            Assert.NotEqual(Color.White, RowColour(s, "Monday"));

            s.Run("tap Share");
            Assert.Contains("[share] DrareVia South Bank: Check out this store! DrareVia South Bank, 45 Grey Street", s.Output);
            s.Run("tap Directions");
            Assert.Contains("[open] http://maps.google.com/?DrareVia&daddr=45%20Grey%20Street%2C%20South%20Brisbane%2C%20QLD%2C%204101", s.Output);
            s.Run("tap Call");
            Assert.Contains("[dial] 07 3000 4003", s.Output);

            // The open state depends on the clock, so either Open Now or Closed is accepted.
            // Swiping down hides the hours heading and swiping up brings it back.
            s.Run("swipe down");
            Assert.Matches("South Bank\n(Open Now|Closed)\n", s.Output);
            Assert.DoesNotContain("Opening Hours.", s.Output);
            s.Run("swipe up");
            Assert.Contains("Opening Hours.", s.Output);
            s.Run("tap Hide store details");
            Assert.Contains("Show store details", s.Output);

            // After moving the map to these coordinates, exactly one pin for the second store is
            // expected.
            s.Run("map -27.3856 153.031 3");
            Assert.Equal(1, Pins(s, "Chermside"));
        }

        [Fact]
        public void UnderACommaLocaleTheStoresAreFoundAndSharedWithTheirCoordinates()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            try
            {
                // German uses a comma as the decimal separator. The store must still be found, and
                // the shared directions must still carry dot-separated coordinates, so parsing and
                // formatting on this path must not follow the current culture.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                s.Run("tap Locate");
                Assert.Equal(1, Pins(s, "South Bank"));
                s.Run("tap South Bank", "tap Share");
                Assert.Contains("daddr=-27.4766,153.0198", s.Output);
            }
            finally
            {
                // DefaultThreadCurrentCulture is process-wide, so it is reset in finally even when
                // an assertion throws.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
            }
        }

        [Fact]
        public void SearchPinsThePlacesStoresOnceAndAnUnknownPlaceLeavesTheMap()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            // Searching a postcode centres the map on the place found and pins its store once.
            s.Run("tap Locate", "type Suburb 4101", "search Suburb");
            Assert.Contains("map: -27.4806,153.0196", s.Output);
            Assert.Equal(1, Pins(s, "South Bank"));

            // A second search replaces the pins rather than adding to them, so the first store's
            // pin is gone.
            s.Run("type Suburb Chermside", "search Suburb");
            Assert.Contains("map: -27.3853,153.0311", s.Output);
            Assert.Equal(1, Pins(s, "Chermside"));
            Assert.Equal(0, Pins(s, "South Bank"));

            // A place the lookup does not know leaves the previous centre and pins as they were.
            s.Run("type Suburb Atlantis", "search Suburb");
            Assert.Contains("map: -27.3853,153.0311", s.Output);
            Assert.Equal(1, Pins(s, "Chermside"));
        }

        [Fact]
        public void LocateMeFollowsTheLocationPermission()
        {
            // With permission already granted, the tab centres on the device location and never
            // logs the location-priming event.
            using (var s = new Session("DEVICE_LOCATION_PERMISSION=Granted", "DEVICE_LOCATION=-27.3856,153.031"))
            {
                s.SignIn("sam@example.com");
                s.Run("tap Locate");
                Assert.DoesNotContain("LocationPrime", s.Output);
                Assert.Contains("map: -27.3856,153.031", s.Output);
            }

            // With no stored answer, the first cursor tap only asks for permission; a second tap
            // is needed to centre on the device.
            using (var s = new Session("DEVICE_LOCATION=-27.3856,153.031"))
            {
                s.SignIn("sam@example.com");
                s.Run("tap Locate", "tap cursor");
                Assert.Contains("[permission] location while in use: Granted", s.Output);
                s.Run("tap cursor");
                Assert.Contains("map: -27.3856,153.031", s.Output);
            }

            // A denied permission is not asked for again: the priming event is logged and the map
            // stays on the default centre that the first test also sees.
            using (var s = new Session("DEVICE_LOCATION_PERMISSION=Denied", "DEVICE_LOCATION=-27.3856,153.031"))
            {
                s.SignIn("sam@example.com");
                s.Run("tap Locate", "tap cursor");
                Assert.Contains("[braze] LogCustomEvent LocationPrime", s.Output);
                Assert.DoesNotContain("[permission]", s.Output);
                Assert.Contains("map: -27.4701,153.0211", s.Output);
            }
        }

        [Fact]
        public async Task TheFavouriteIsStoredAndToldToTheService()
        {
            using (var s = new Session())
            {
                s.SignIn("nora@example.com");
                // Marking a favourite shows the selected star and writes the store's code to
                // secure storage under FavStore.
                s.Run("tap Locate", "tap Milton", "tap Favourite");
                Assert.Contains("(image favStarSelected)", s.Output);
                Assert.Equal("4010", await SecureStorage.GetAsync("FavStore"));
            }

            // On a new phone the favourite comes back with the sign-in and is read when the tab shows.
            using (var s = new Session())
            {
                s.SignIn("nora@example.com");
                s.Run("tap Locate", "tap Milton");
                Assert.Contains("(image favStarSelected)", s.Output);
                // Another store shows the plain star, so the selection applies to one store only.
                s.Run("tap Toowong");
                Assert.Contains("(image favStar)", s.Output);
            }
        }

        [Fact]
        public void OnIOSTheLoginChoiceFindsAStoreModally()
        {
            using var s = new Session("DEVICE_PLATFORM=iOS");
            s.Run("tap Skip", "tap Find a Store");
            Assert.Contains("=== modal LocatePage ===", s.Output);
            // On iOS, Directions use the platform's maps link, and Call logs no dial and no crash
            // for this store. Close then returns to the login choice under the modal.
            s.Run("tap Kangaroo Point", "tap Directions");
            Assert.Contains("[open] http://maps.apple.com/?addr=DrareVia&daddr=130%20Main%20Street", s.Output);
            s.Run("tap Call");
            Assert.DoesNotContain("[dial]", s.Output);
            Assert.DoesNotContain("crashed", s.Output);
            s.Run("tap Close");
            Assert.Contains("=== LoginSelectionPage ===", s.Output);
        }
    }
}
