using System;

namespace QuataNex.Common {
    /// <summary>
    /// Cumulative editions: each one holds the flags of those below it, so HasFlag passes a type for every edition at or above it.
    /// </summary>
    [Flags]
    public enum LicenceType
    {
        NONE = 0,
        UNLICENSED = 1,
        EXPLORER = 3,
        EDUCATOR = 7,
        DEVELOPER = 15
    }
}
