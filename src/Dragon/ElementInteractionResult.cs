namespace Sellaren.Dragon
{
    /// <summary>
    /// What happens when a projectile element meets a node element.
    /// </summary>
    public enum ElementInteractionResult
    {
        Nothing,
        Freeze,
        Melt,
        Ignite,
        Extinguish,
        Electrify,
        Absorb
    }
}
