using System;

namespace DrareVia.Enums
{
    /// <summary>
    /// Flags, so a mask such as Regular | Removing matches either.
    /// </summary>
    [Flags]
    public enum InteractionState
    {
        Regular = 1,
        Removing = 2
    }
}
