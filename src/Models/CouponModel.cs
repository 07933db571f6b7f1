/*
 * Shapes a coupon list. CouponRoot wraps the coupons array, and each CouponModel carries a name,
 * description, serial number, optional validity dates and a redeemed flag.
 */
using System;
using System.Collections.Generic;

namespace DrareVia.Models
{
    public class CouponModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Either validity bound can be null.
        /// </summary>
        public DateTime? ValidFromDate { get; set; }
        public DateTime? ValidUntilDate { get; set; }
        public bool Redeemed { get; set; }
    }
    public class CouponRoot
    {
        public List<CouponModel> coupons { get; set; }
    }
}
