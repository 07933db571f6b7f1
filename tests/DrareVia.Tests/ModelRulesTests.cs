/*
 * Unit tests for model properties computed from raw fields: the joined store address, today's open
 * or closed text, a transaction's credit and date display, and a content card's layout flags read
 * from its attribute dictionary. Models are built directly with no session. Today's day number and
 * times are derived from the clock so the hours checks follow whatever day the tests run on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DrareVia.Models;
using Xunit;

namespace DrareVia.Tests
{
    public class ModelRulesTests
    {
        [Fact]
        public void StoreAddressJoinsOnlyTheFilledParts()
        {
            var store = new StorePublic { AddressLine1 = "1 Queen St", City = "Brisbane", State = "QLD", PostCode = "4000" };
            Assert.Equal("1 Queen St, Brisbane, QLD, 4000", store.Address);

            // Blank parts are dropped, whitespace-only ones included: a State of a single space
            // disappears from the join.
            store.AddressLine2 = "Shop 4";
            store.State = " ";
            Assert.Equal("1 Queen St, Shop 4, Brisbane, 4000", store.Address);

            Assert.Equal(", Toowong", new StorePublic { City = "Toowong" }.Address);
        }

        [Fact]
        public void OpenNowTextReadsTodaysHoursAcrossMidnight()
        {
            var now = DateTime.Now;
            // DayNumber runs 1 to 7 with Monday as 1 and Sunday as 7, while DayOfWeek gives Sunday
            // as 0. For example, Sunday maps to 7 and Wednesday to 3.
            var day = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
            OpeningHour Today(TimeSpan open, TimeSpan close) => new OpeningHour
            {
                DayNumber = day,
                OpeningLocal = now.Date + open,
                ClosingLocal = now.Date + close,
            };
            var hour = now.TimeOfDay;
            var store = new StorePublic();

            Assert.Equal(string.Empty, store.OpenNowText);

            // Hours from one minute before now to one minute after contain now.
            store.OpeningHours = new List<OpeningHour> { Today(hour - TimeSpan.FromMinutes(1) , hour + TimeSpan.FromMinutes(1)) };
            Assert.Equal("Open Now", store.OpenNowText);

            // Opening after closing wraps past midnight: now falls in the closed gap.
            store.OpeningHours = new List<OpeningHour> { Today(hour + TimeSpan.FromMinutes(1), hour - TimeSpan.FromMinutes(1)) };
            Assert.Equal("Closed", store.OpenNowText);

            // Another day's hours, or hours without times, give no text.
            store.OpeningHours = new List<OpeningHour>
            {
                new OpeningHour { DayNumber = day % 7 + 1, OpeningLocal = now.Date, ClosingLocal = now.Date.AddHours(23) },
                new OpeningHour { DayNumber = day },
            };
            Assert.Equal(string.Empty, store.OpenNowText);
        }

        [Fact]
        public void TransactionShowsEarnedOrRedeemedCredit()
        {
            // The Australian culture fixes the dollar symbol and the day-first date order that the
            // assertions expect.
            CultureInfo.CurrentCulture = new CultureInfo("en-AU");

            // 250 points show as $25.00, ten points to the dollar; the -50 redemption below
            // likewise gives $5.00 in its message.
            var purchase = new TransactionModel { Points = 250, TransactionDate = new DateTime(2026, 3, 1, 20, 0, 0) };
            Assert.Equal("$25.00", purchase.RewardsEarned);
            Assert.True(purchase.DisplayEarnedLabel);
            Assert.Equal(string.Empty, purchase.HyperMessage);
            // Stored in UTC; shown ten hours on, day first.
            Assert.Equal("02/03/2026", purchase.TransDate);

            var redemption = new TransactionModel { Points = -50 };
            Assert.False(redemption.DisplayEarnedLabel);
            Assert.Equal("You redeemed $5.00 Rewards Credit.", redemption.HyperMessage);
        }

        [Fact]
        public void ContentCardAttributesDriveItsLayout()
        {
            // With no attributes, the card falls back to the Priority set on it, a View button, no
            // terms, no image position and HideBarcode true.
            var card = new AppboyCouponContentCard { Priority = 3 };
            Assert.Equal(3, card.Priority);
            Assert.Equal("View", card.ButtonLabel);
            Assert.Equal("", card.Terms);
            Assert.False(card.IsTopImage || card.IsLeftImage || card.IsBottomImage);
            Assert.True(card.HideBarcode);

            card.Attributes = new Dictionary<string, string>
            {
                ["priority"] = "7", ["imageLocation"] = "Left", ["buttonLabel"] = "Claim", ["terms"] = "One per member",
                ["offerLabel"] = "Free coffee", ["couponLabel"] = "COFFEE", ["couponCode"] = "C1", ["hideBarCode"] = "true",
            };
            Assert.Equal(7, card.Priority);
            Assert.True(card.IsLeftImage);
            Assert.False(card.IsTopImage || card.IsBottomImage);
            Assert.Equal("Claim", card.ButtonLabel);
            Assert.Equal("One per member", card.Terms);
            Assert.True(card.IsFullCodeDetailsReady);
            Assert.Equal("COFFEE", card.CouponLabel);
            // The barcode area binds its visibility to HideBarcode: a card with the key shows none.
            Assert.False(card.HideBarcode);

            // A priority that does not parse as a number falls back to the value originally set,
            // 3.
            card.Attributes["priority"] = "high";
            Assert.Equal(3, card.Priority);
        }
    }
}
