namespace Sellaren
{
    /// <summary>
    /// Marks an object that can be destroyed by damage; death handlers receive it.
    /// </summary>
    public interface IDestructible
    {
    }
}
