namespace Sellaren.Dragon
{
    /// <summary>
    /// The kind of character in exploration. Human and Dragon index per-player arrays, so they stay
    /// 0 and 1; the upper-case names are older names of the same two players.
    /// </summary>
    public enum ExplorationCharacterType
    {
        Human = 0,
        Dragon = 1,
        Scribbler = 2,
        Critter = 3,

        Player = Human,
        HUNTER = Human,
        WITCH = Dragon
    }
}
