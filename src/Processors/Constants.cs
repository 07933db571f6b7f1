/*
 * Angle constants: degrees per radian, plus 90 and 360 degrees.
 */
using System;

namespace DrareVia.Processors
{
    public static class Constants
    {
        public const Double Rad = 57.2958;
        public const Int32 Angle90 = 90;
        public const Int32 Angle360 = 360;
    }
}
