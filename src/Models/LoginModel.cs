/*
 * Holds a login result. It carries a success flag and message, the member's name and email,
 * account number and hash, points and wallet balances, VIP details, verification flag with masked
 * email, access token, plan, expiry, id, favourite store and locked state.
 */
namespace DrareVia.Models
{
    public class LoginModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }

        public string AccountNumber { get; set; }
        public string AccountHash { get; set; }
        public double CurrentPointsBalance { get; set; }
        public double WalletBalance { get; set; }
        public bool VIP { get; set; }
        public string VIPNumber { get; set; }
        public bool VerificationNeeded { get; set; }
        public string MaskedEmail { get; set; }
        public string AccessToken { get; set; }

        public string MemberPlan { get; set; }
        public string ExpireDate { get; set; }
        public string Id { get; set; }
        public string FavStore { get; set; }
        public bool Locked { get; set; }
        
    }
}
