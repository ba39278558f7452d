/*
 * None is 0, and the five effects are numbered 1 to 5 in declaration order.
 */
namespace Sellaren.Dragon
{
    public enum StatusEffect
    {
        None,
        OnFire,
        Frozen,
        Static,
        Poisoned,
        Stunned
    }
}
