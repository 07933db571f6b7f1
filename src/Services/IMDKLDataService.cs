/*
 * Contract for account backend calls: login, registration, verification and VIP auth yield a
 * LoginModel, while most other calls pass an email address and hash to read coupons, transactions
 * or balance, or to set a favourite store.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DrareVia.Models;

namespace DrareVia.Services
{
    public interface IMDKLDataService
    {
        Task<LoginModel> Login(string username, string password);

        Task<LoginModel> Register(RegisterModel model);

        Task<LoginModel> ResendVerify(string emailAddress);

        Task<LoginModel> Verify(string emailAddress, string code);

        /// <summary>
        /// Verification variant taking both a plain and a masked email, an account hash and a VIP
        /// number.
        /// </summary>
        Task<LoginModel> MaskedVerify(string emailAddress, string maskedEmailAddress, string accountHash, string vipNumber);

        /// <summary>
        /// Takes the email and hash as the calls that follow do; invalidate skips the cached list.
        /// </summary>
        Task<List<CouponModel>> Coupons(string emailAddress, string accountHash, bool invalidate);

        Task<HandoffModel> PortalHandOff(string userId, string hash);

        Task<List<TransactionModel>> Transactions(string emailAddress, string hash);

        Task<BalanceModel> Balance (string emailAddress, string hash);
        /// <summary>
        /// Store search by radius around a latitude and longitude, needing no account credentials.
        /// </summary>
        Task<List<StorePublic>> GetStores(int radius, double lat, double lng);
        Task<bool> SendPasswordResetLink(string emailAddress);
        Task<bool> ResetPassword(string emailAddress, string code, string password);
        Task<bool> SetFavouriteStore(string emailAddress, string hash, string storeNumber);
        Task<LoginModel> VIPAuth(string emailAddress, string hash);
    }
}
