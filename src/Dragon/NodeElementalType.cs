using System;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Flags of the kinds of track node a movable block may traverse.
    /// </summary>
    [Flags]
    public enum NodeElementalType
    {
        None = 0,
        Ice = 1 << 0,
        Drop = 1 << 1
    }
}
