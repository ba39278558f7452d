// Stand-in for the Unity engine: UnityEngine.UI.Navigation.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        /// <summary>
        /// Lacks Horizontal, Vertical and Explicit, which Unity defines.
        /// </summary>
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        private Mode m_Mode;

        public Mode mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation navigation = new Navigation();
                navigation.m_Mode = Mode.Automatic;
                return navigation;
            }
        }
    }
}
