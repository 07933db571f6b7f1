/*
 * Exercises registration and email verification through the session. The Form helper builds the
 * commands for a fully filled register form; each test then breaks single fields, submits, or
 * follows the verification and VIP-transfer pages. Fields are addressed by number, and each mailed
 * code is read with MailedCode before it is typed. Successful flows end by checking secure storage
 * and, after a 2.5 second wait, the tab bar.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DrareVia.Tests
{
    public class RegisterTests
    {
        /// <summary>From the login choice, the register form filled in full.</summary>
        static string[] Form(string email, string vipNumber = "") => new[]
        {
            "tap Skip", "tap Register here", "type 1 Rita", "type 2 Reyes", "type 3 " + email, "pick 4 1990-05-01",
            "type 5 0412 345 678", "type 6 " + vipNumber, "type 8 secret1!", "type 10 secret1!"
        };

        /// <summary>
        /// Reads the background of the element at a numbered field; an invalid field is expected to
        /// turn non-white.
        /// </summary>
        static Color Background(Session s, int field) => ((VisualElement)s.Phone.Targets.First(t => t.Number == field).Element).BackgroundColor;

        [Fact]
        public async Task RegisteringOnIOSAsksForTrackingFirstThenStoresWelcomesAndShowsTheTabs()
        {
            using var s = new Session("DEVICE_PLATFORM=iOS");
            s.Run("tap Skip", "tap Register here");
            // On iOS, opening the register form first shows the tracking prompt, and the refusal
            // is logged as the privacy setting straight after it.
            Assert.Contains("[tracking] Allow this app to track your activity? Ask App Not to Track\n[braze] SetUserAppPrivacy True", s.Output);

            // Skip(2) drops Form's two navigation taps because the form is already open.
            s.Run(Form("rita@example.com").Skip(2).Append("tap Register").ToArray());
            Assert.Contains("[braze] SetUserDetails rita@example.com Rita Reyes", s.Output);
            Assert.Contains("=== WelcomeUserPage ===\n(image LANTALIAIcon)\nWelcome,\nRita", s.Output);
            Assert.Equal("rita@example.com", await SecureStorage.GetAsync("Email"));
            Assert.Equal("rita@example.com", App.EmailAddress);

            // The welcome page gives way to the tabs only after a delay, so the session waits 2.5
            // seconds before checking.
            s.Run("wait 2.5");
            Assert.Contains("tabs: [", s.Output);
        }

        [Fact]
        public void RegisterMarksAnInvalidMobileAndDifferingPasswordsAndRefusesAKnownEmail()
        {
            using var s = new Session();
            s.Run(Form("sam@example.com"));
            Assert.Contains("<Register>\n", s.Output);
            // A full form with a valid mobile leaves field 5 white and Register enabled.
            Assert.Equal(Color.White, Background(s, 5));

            // A five-digit mobile disables Register and colours its field. Differing passwords
            // then mark both field 8 and field 10.
            Assert.Contains("<Register> (disabled)", s.Run("type 5 12345"));
            Assert.NotEqual(Color.White, Background(s, 5));
            s.Run("type 5 0412345678", "type 10 secret2!");
            Assert.Contains("<Register> (disabled)", s.Output);
            Assert.NotEqual(Color.White, Background(s, 8));
            Assert.NotEqual(Color.White, Background(s, 10));
            // Matching the passwords again but clearing field 1 still leaves Register disabled, so
            // every field is required.
            Assert.Contains("<Register> (disabled)", s.Run("type 10 secret1!", "type 1 "));

            // An email that already has an account is refused with an alert, and OK returns to the
            // form.
            s.Run("type 1 Sam", "tap Register");
            Assert.Contains("=== popup AlertPopupPage ===\nRegister\nThere is already an account with this email", s.Output);
            Assert.Contains("=== RegisterPage ===", s.Run("tap OK"));
        }

        [Fact]
        public async Task TheMailedCodeVerifiesAnUnverifiedMemberWhoIsThenSignedIn()
        {
            using var s = new Session();
            // A seeded member who is not yet verified is sent from login to the verification page
            // instead of the welcome.
            s.Run("tap Skip", "tap Sign in with email", "type 1 uma@example.com", "type 2 password", "tap Login");
            Assert.Contains("=== RegisterVerificationPage ===", s.Output);
            Assert.Contains("We've sent a verification code to uma@example.com.", s.Output);

            s.Run("type 1 " + s.MailedCode(), "tap Confirm");
            Assert.Contains("[braze] ChangeUser 1004", s.Output);
            Assert.Contains("Welcome,\nUma", s.Output);
            Assert.Equal("uma@example.com", await SecureStorage.GetAsync("Email"));

            s.Run("wait 2.5");
            Assert.Contains("tabs: [", s.Output);
        }

        [Fact]
        public async Task AVIPNumberUnderAnotherEmailMovesToTheNewEmailGivenTheOldOne()
        {
            using var s = new Session();
            // A VIP number held under another email leads to the issue page, which shows the old
            // email masked.
            s.Run(Form("olivia.new@example.com", "VIP20002"));
            s.Run("tap Register");
            Assert.Contains("=== VIPIssueFoundPage ===", s.Output);
            Assert.Contains("o*********@example.net", s.Output);

            // The transfer needs the old email. The new email is then verified with a mailed code,
            // and the VIP number is stored.
            s.Run("tap Update to my new email", "type 1 olivia.old@example.net", "tap Confirm");
            Assert.Contains("We've sent a verification code to olivia.new@example.com.", s.Output);
            s.Run("type 1 " + s.MailedCode(), "tap Confirm");
            Assert.Contains("=== WelcomeVIPPage ===", s.Output);
            Assert.Equal("VIP20002", await SecureStorage.GetAsync("VIPNumber"));
        }

        [Fact]
        public void AWrongOldEmailOrCodeIsRefusedAndKeepOrResendMailsANewCode()
        {
            using var s = new Session();
            s.Run(Form("owen@example.com", "VIP20002"));
            // An old email that does not match the VIP number is refused.
            s.Run("tap Register", "tap Update to my new email", "type 1 someone@example.net", "tap Confirm");
            Assert.Contains("The email doesn't match the VIP membership number VIP20002", s.Output);

            // Keeping the existing email mails a code to the email just registered.
            s.Run("tap OK", "back", "tap Keep my existing email");
            Assert.Contains("[mail] verification code", s.Output);
            Assert.Contains("We've sent a verification code to owen@example.com.", s.Output);
            var kept = s.MailedCode();

            // The leading x makes the code wrong. Resend mails a fresh code, which MailedCode
            // returns for the next attempt.
            s.Run("type 1 x" + kept, "tap Confirm");
            Assert.Contains("=== popup AlertPopupPage ===\nVerification Code\nThat code is not right", s.Output);
            s.Run("tap OK", "tap Resend");
            Assert.Contains("[mail] verification code", s.Output);
            s.Run("type 1 " + s.MailedCode(), "tap Confirm");
            Assert.Contains("Welcome,\nRita", s.Output);
        }
    }
}
