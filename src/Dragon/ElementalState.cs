namespace Sellaren.Dragon
{
    /// <summary>
    /// How strong an element currently is on a block or node, relative to its standard state.
    /// </summary>
    public enum ElementalState
    {
        None,
        Decreased,
        Standard,
        Increased
    }
}
