/*
 * Covers email sign-in and password reset. A good login stores the member, logs the analytics
 * events and moves on to the welcome page and the tabs. Wrong passwords and a locked account raise
 * alerts and store nothing. The forgot-password flow mails a code that must be typed back; a test
 * that changes a seeded password sets it back afterwards so other sign-ins still work.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace DrareVia.Tests
{
    public class SignInTests
    {
        static void ResetNora(Session s, string password)
        {
            // The code can be read only after Send Code has mailed it; fields 2 and 3 take the new
            // password twice.
            s.Run("tap Forgot your password?", "type 1 nora@example.com", "tap Send Code");
            s.Run("type 1 " + s.MailedCode(), "type 2 " + password, "type 3 " + password, "tap Reset Password");
        }

        [Fact]
        public async Task SignInWithEmailStoresTheMemberWelcomesThemAndShowsTheTabs()
        {
            using var s = new Session();
            s.Run("tap Skip", "tap Sign in with email", "type 1 vivian@example.com", "type 2 password", "tap Login");
            Assert.Contains("[braze] ChangeUser 1002", s.Output);
            Assert.Contains("[braze] SetUserDetails vivian@example.com Vivian Lee", s.Output);
            Assert.Contains("[braze] LogCustomEvent AppLogin", s.Output);
            Assert.Contains("=== WelcomeVIPPage ===", s.Output);
            Assert.Contains("Welcome back,\nVivian", s.Output);
            Assert.Equal("vivian@example.com", await SecureStorage.GetAsync("Email"));
            Assert.Equal("vivian@example.com", App.EmailAddress);
            Assert.True(App.IsVIP);

            s.Run("wait 2.5");
            Assert.Contains("tabs: [", s.Output);
        }

        [Fact]
        public void ForgotPasswordSetsTheNewPasswordWithTheMailedCode()
        {
            using var s = new Session();
            s.Run("tap Skip", "tap Sign in with email");
            // After the reset, the old password is refused.
            ResetNora(s, "n3w!pass");
            Assert.Contains("=== ExistingSignInPage ===", s.Output);
            s.Run("type 1 nora@example.com", "type 2 password", "tap Login");
            Assert.Contains("The email or password is not right", s.Output);

            // Back to the seeded password, which now signs in.
            s.Run("tap OK");
            ResetNora(s, "password");
            s.Run("type 1 nora@example.com", "type 2 password", "tap Login");
            Assert.Contains("Welcome back,\nNora", s.Output);
        }

        [Fact]
        public async Task SignInRefusalsShowTheirAlertAndKeepThePage()
        {
            using var s = new Session();
            s.Run("tap Skip", "tap Sign in with email", "type 1 sam@example.com");
            // Login stays disabled while no password is typed.
            Assert.Contains("<Login> (disabled)", s.Run("tap Login"));

            // Target 3 toggles the password display: the first tap shows the text and the second
            // masks it again.
            s.Run("type 2 wrong", "tap 3");
            Assert.Contains("[2] wrong", s.Output);
            Assert.Contains("[2] *****", s.Run("tap 3"));

            s.Run("tap Login");
            Assert.Contains("=== popup AlertPopupPage ===\nWhoops, wrong password\nThe email or password is not right", s.Output);
            Assert.Contains("=== ExistingSignInPage ===", s.Run("tap OK"));

            s.Run("type 1 leo@example.com", "type 2 password", "tap Login");
            // A locked account is refused, and nothing is stored under Email.
            Assert.Contains("This account is currently locked", s.Output);
            Assert.Null(await SecureStorage.GetAsync("Email"));
        }

        [Fact]
        public void ForgotPasswordRefusesAnUnknownEmailAndAWrongCode()
        {
            using var s = new Session();
            s.Run("tap Skip", "tap Sign in with email", "tap Forgot your password?", "type 1 nobody@example.com", "tap Send Code");
            Assert.Contains("Please check your email and try again", s.Output);

            s.Run("tap OK", "type 1 nora@example.com", "tap Send Code");
            // The leading x makes the code wrong, and OK returns to the confirm page rather than
            // the start.
            s.Run("type 1 x" + s.MailedCode(), "type 2 n3w!pass", "type 3 n3w!pass", "tap Reset Password");
            Assert.Contains("Please check the code and try again.", s.Output);
            Assert.Contains("=== ForgotPasswordConfirmPage ===", s.Run("tap OK"));
        }
    }
}
