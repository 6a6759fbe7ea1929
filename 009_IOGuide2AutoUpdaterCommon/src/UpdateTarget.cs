/*
 * Bit flags for update parts, combinable: App | Data gives 3.
 */
using System;

namespace IOGuide2.AutoUpdater.Common
{
    [Flags]
    public enum UpdateTarget
    {
        None = 0b0,
        App = 0b1,
        Data = 0b10,
    }
}
