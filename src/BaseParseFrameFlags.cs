/*
 * Combinable parser frame flags; each nonzero member occupies its own bit.
 */
using System;

namespace GstBase
{
    [Flags]
    public enum BaseParseFrameFlags
    {
        None = 0,
        NewFrame = 1,
        NoFrame = 2,
        Clip = 4,
        Drop = 8,
        Queue = 16
    }
}
