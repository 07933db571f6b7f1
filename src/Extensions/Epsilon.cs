/*
 * Holds one double constant equal to the IEEE 754 double machine epsilon.
 */
using System;
using DrareVia.Helpers;

namespace DrareVia.Extensions
{
    [Preserve(AllMembers = true)]
    internal struct Epsilon
    {
        public const Double DoubleValue = 2.22044604925031e-016;
    }
}
