/*
 * Checks the Scan tab for signed-in members: the greeting, the balances and the barcode drawn in
 * text, and copying the member number to the clipboard. It also checks that screen brightness is
 * raised while the tab shows and reset on leaving. The transactions modal must list entries newest
 * first, or show an empty state for a member with none.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DrareVia.Tests
{
    public class ScanTests
    {
        [Fact]
        public void ScanShowsTheBarcodeAndBalancesCopiesAndRaisesBrightnessWhileShown()
        {
            using var s = new Session();
            s.SignIn("vivian@example.com");
            s.Run("tap Scan");
            // The greeting depends on the time of day, so either word is accepted.
            Assert.Matches("Good (morning|afternoon), Vivian", s.Output);
            Assert.Contains("55.00", s.Output);
            Assert.Contains("Wallet Balance", s.Output);
            Assert.Contains("12.50", s.Output);
            // The barcode is drawn in block characters, with the member number printed on the line
            // below.
            Assert.Matches(@"█[ ▐▌█]+\n\s*6001000000029", s.Output);
            Assert.Contains("[brightness] sampled", s.Output);
            Assert.Contains("[brightness] set 100", s.Output);

            s.Run("tap " + s.Number("Rewards"));
            Assert.Contains("[clipboard] 6001000000029", s.Output);
            Assert.Contains("[banner] Successfully copied to clipboard", s.Output);

            s.Run("tap Home");
            Assert.Contains("[brightness] reset", s.Output);
            // Coming back to Scan raises brightness again without taking a new sample, so the
            // first sample is kept.
            s.Run("tap Scan");
            Assert.DoesNotContain("[brightness] sampled", s.Output);
            Assert.Contains("[brightness] set 100", s.Output);
        }

        [Fact]
        public void TransactionsListNewestFirstAndCloseReturnsToScan()
        {
            using var s = new Session();
            s.SignIn("sam@example.com");
            s.Run("tap Scan");
            // A member without a wallet sees no wallet balance.
            Assert.DoesNotContain("Wallet Balance", s.Output);

            s.Run("tap Transactions");
            Assert.Contains("=== modal TransactionPage ===", s.Output);
            var dates = Regex.Matches(s.Output, @"\d\d/\d\d/2025");
            // Dates must appear newest first, day before month.
            Assert.Equal(new[] { "01/05/2025", "18/04/2025", "05/04/2025", "20/03/2025", "02/03/2025" }, dates.Select(m => m.Value));
            Assert.Contains("You redeemed $5.00 Rewards Credit.", s.Output);
            Assert.Contains("$6.50", s.Output);

            s.Run("tap Close");
            Assert.Contains("=== ScanPage ===", s.Output);
        }

        [Fact]
        public void AMemberWithoutTransactionsSeesTheEmptyState()
        {
            using var s = new Session();
            s.SignIn("nora@example.com");
            s.Run("tap Scan", "tap Transactions");
            Assert.Contains("=== modal TransactionPage ===", s.Output);
            Assert.Contains("Don't forget to scan your Rewards!", s.Output);
        }
    }
}
