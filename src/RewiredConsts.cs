/// <summary>
/// The game's Rewired input setup as constants: the id of every action and map category.
/// Action field names double as the button tags in dialogue text (e.g. "&lt;Confirm&gt;"), so
/// every field must stay an int constant.
/// </summary>
public static class RewiredConsts
{
    /// <summary>
    /// Ids of the input actions, as read from Rewired. They are not contiguous: no constant holds
    /// 1, 42 to 46 or 53. So the highest id, 54, is not a count, and a field's place in this list
    /// says nothing about its id.
    /// </summary>
    public static class Action
    {
        /// <summary>
        /// MoveHorizontal and MoveVertical are 0 and 2, not adjacent ids, so one axis's id cannot
        /// be found by adding one to the other's.
        /// </summary>
        public const int MoveHorizontal = 0;
        public const int MoveVertical = 2;
        public const int Confirm = 3;
        public const int Cancel = 4;
        public const int Attack = 5;
        public const int Block = 6;
        public const int Sprint = 7;
        public const int Interact = 8;
        public const int Pause = 9;
        public const int MapMenu = 10;
        public const int SwitchPlayer = 11;
        public const int RollLeft = 12;
        public const int RollRight = 13;
        public const int CallAirstrike = 14;
        public const int SwitchElement = 15;
        public const int Revive = 16;
        public const int Previous = 17;
        public const int Next = 18;
        public const int TakeOff = 19;
        public const int MenuHorizontal = 20;
        public const int MenuVertical = 21;
        public const int ReturnToEntrance = 22;
        public const int EquipNow = 23;
        public const int EquipLater = 24;
        public const int MapRecenter = 25;
        public const int MapToggleFastTravel = 26;
        public const int MapZoomIn = 27;
        public const int LookHorizontal = 28;
        public const int LookVertical = 29;
        public const int MapZoomOut = 30;
        public const int Boost = 31;
        public const int LandDragonSafeArea = 32;
        public const int LandDragonDungeon = 33;
        public const int SlowDown = 34;
        public const int MenuDPadHorizontal = 35;
        public const int MenuDPadVertical = 36;
        public const int ScrollTerrorMail = 37;
        public const int MapMoveHorizontal = 38;
        public const int DebugMenuOpenA = 39;
        public const int DebugMenuOpenB = 40;
        public const int MapMoveVertical = 41;
        /// <summary>
        /// After MapMoveVertical at 41, the debug menu actions resume at 47.
        /// </summary>
        public const int DebugMenuHorizontal = 47;
        public const int DebugMenuDPadHorizontal = 48;
        public const int DebugMenuVertical = 49;
        public const int DebugMenuDPadVertical = 50;
        public const int DebugMenuConfirm = 51;
        public const int DebugMenuCancel = 52;
        public const int QuickHeal = 54;
    }

    /// <summary>
    /// Ids of the map categories, contiguous from 0 to 4. Each menu category has its platform
    /// category directly after it, at its id plus one.
    /// </summary>
    public static class Category
    {
        /// <summary>
        /// Default is 0, the value an unassigned int category field already holds.
        /// </summary>
        public const int Default = 0;
        public const int Menu = 1;
        public const int MenuPlatform = 2;
        public const int DebugMenu = 3;
        public const int DebugMenuPlatform = 4;
    }
}
