using System;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Flags, so a damage or a puzzle element can combine several elements. Standard and Normal are
    /// the plain, element-less kind.
    /// </summary>
    [Flags]
    public enum ElementalType
    {
        None = 0,
        Fire = 1 << 0,
        Ice = 1 << 1,
        Electricity = 1 << 2,
        Poison = 1 << 3,

        Standard = None,
        Normal = None
    }
}
