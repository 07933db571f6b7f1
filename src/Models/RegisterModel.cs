using System;

namespace DrareVia.Models
{
    public class RegisterModel
    {
        public bool IsSocial { get; set; }
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CouponCode { get; set; }
        /// <summary>
        /// Nullable so registration can proceed without a date of birth.
        /// </summary>
        public DateTime? DOB { get; set; }
        public string Password { get; set; }
        public string Mobile { get; set; }
        public string VIPNumber { get; set; }
        public string AccessToken { get; set; }
    }
}
