using System;

namespace DrareVia.Enums
{
    /// <summary>
    /// Flags, so a mask such as User | Auto matches either.
    /// </summary>
    [Flags]
    public enum InteractionType
    {
        User = 1,
        Auto = 2
    }
}
