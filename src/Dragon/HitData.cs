namespace Sellaren.Dragon
{
    /// <summary>
    /// Result of one weapon hit: whether it struck something damageable and whether that should
    /// rumble.
    /// </summary>
    public class HitData
    {
        public bool hit;
        public bool rumble;
    }
}
