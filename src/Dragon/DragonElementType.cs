namespace Sellaren.Dragon
{
    /// <summary>
    /// The dragon's breath elements; the value indexes the attack stats library.
    /// </summary>
    public enum DragonElementType
    {
        Fire = 0,
        Ice = 1,
        Electricity = 2
    }
}
