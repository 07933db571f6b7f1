/*
 * Formats one points transaction for display, turning the signed Points value into currency text,
 * an earned-label flag and a redemption message.
 */
using System;

namespace DrareVia.Models
{
    public class TransactionModel
    {
        public string Description { get; set; }
        public DateTime TransactionDate { get; set; }
        public double Points { get; set; }
        public string Location { get; set; }
        public string Check { get; set; }
        /// <summary>
        /// Ten points make one currency unit, formatted with the current culture's currency format.
        /// For example, 250 points give 25, shown as $25.00 under a dollar culture.
        /// </summary>
        public string RewardsEarned { get { return (Points / 10).ToString("C"); } }

        /// <summary>
        /// Zero counts as earned; only negative points hide the label.
        /// </summary>
        public bool DisplayEarnedLabel { get { if (Points < 0) { return false; } else { return true; } } }

        /// <summary>
        /// Divides by ten, then multiplies by ten, so 250 points display as 250 in currency format.
        /// </summary>
        public string PurchaseAmount { get { return ((Points / 10) * 10).ToString("C"); } }
        public string HyperMessage
        {
            get
            {
                if (Points < 0)
                {
                    // Negates the scaled value, so -150 points read as 15, e.g. "You redeemed
                    // $15.00 Rewards Credit."
                    double used = Points / 10 * -1;
                    return $"You redeemed {used.ToString("C")} Rewards Credit.";
                }
                else { return string.Empty; }
            }
        }

        public string TransDate
        {
            get
            {
                // Adds a fixed ten hours before formatting, whatever the DateTime Kind. For
                // example, 20:00 on the 1st becomes 06:00 on the 2nd and shows as 02/MM/yyyy.
                return TransactionDate.AddHours(10).ToString("dd/MM/yyyy");
            }
        }
    }
}
