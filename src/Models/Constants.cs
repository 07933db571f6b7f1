/*
 * Collects shared string keys naming account fields, such as names, barcode, points, wallet, plan
 * and favourite store, so each key is spelled once.
 */
namespace DrareVia.Models
{
    public class Constants
    {
        public const string FIRST_NAME = "FirstName";
        public const string LAST_NAME = "LastName";
        public const string BARCODE = "Barcode";
        public const string EMAIL = "Email";
        public const string VIP_NUMBER = "VIPNumber";
        public const string VIP = "VIP";
        /// <summary>
        /// WALLET and POINTS have upper-case values, unlike most keys here.
        /// </summary>
        public const string WALLET = "WALLET";
        public const string POINTS = "POINTS";
        /// <summary>
        /// Names and values differ here: CURRENT_HASH is "HASH" and CURRENT_UID is "ID".
        /// </summary>
        public const string CURRENT_HASH = "HASH";
        public const string CURRENT_UID = "ID";
        public const string MEMBER_PLAN = "MemberPlan";
        public const string EXPIRE_DATE = "ExpireDate";
        public const string FAV = "FavStore";
        
    }
}
