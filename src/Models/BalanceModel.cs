/*
 * Carries an account's points balance, wallet balance, VIP flag, plan and expiry text.
 */
namespace DrareVia.Models
{
    public class BalanceModel
    {
        public double Balance { get; set; } 
        public bool VIP { get; set; }
        public string Plan { get; set; }
        public string Expiry { get; set; }
        public double Wallet { get; set; }
    }
}
