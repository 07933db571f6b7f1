using System;

namespace DrareVia.Helpers
{
    /// <summary>
    /// Tells the linker to keep the marked type; with AllMembers set, every member of it is kept
    /// too.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
