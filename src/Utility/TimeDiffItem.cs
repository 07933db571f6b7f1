/*
 * Value pair holding a timestamp together with a numeric difference.
 */
using System;

namespace DrareVia.Utility
{
    public struct TimeDiffItem
    {
        public DateTime Time { get; set; }
        public double Diff { get; set; }
    }
}
