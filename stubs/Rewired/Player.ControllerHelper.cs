// Stand-in for the Rewired input package: Rewired.Player.ControllerHelper, the controllers assigned to a player and the player's last active one.
using System.Collections.Generic;

namespace Rewired
{
    public partial class Player
    {
        public partial class ControllerHelper
        {
            private readonly Player m_player;
            private readonly List<Joystick> m_joysticks = new List<Joystick>();
            private readonly MapHelper m_maps = new MapHelper();
            private bool m_hasKeyboard = true;
            private bool m_hasMouse = true;
            private Controller m_lastActiveController;
            private PlayerActiveControllerChangedDelegate m_lastActiveControllerChanged;

            internal ControllerHelper(Player player)
            {
                m_player = player;
            }

            public MapHelper maps
            {
                get { return m_maps; }
            }

            public bool hasKeyboard
            {
                get { return m_hasKeyboard; }
                set { m_hasKeyboard = value; }
            }

            public bool hasMouse
            {
                get { return m_hasMouse; }
                set { m_hasMouse = value; }
            }

            public Keyboard Keyboard
            {
                get { return m_hasKeyboard ? ReInput.controllers.Keyboard : null; }
            }

            public Mouse Mouse
            {
                get { return m_hasMouse ? ReInput.controllers.Mouse : null; }
            }

            public IList<Joystick> Joysticks
            {
                get { return m_joysticks.AsReadOnly(); }
            }

            public int joystickCount
            {
                get { return m_joysticks.Count; }
            }

            /// <summary>Assigns a controller; with removeFromOtherPlayers a joystick leaves every other player.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                {
                    return;
                }
                switch (controller.type)
                {
                    case ControllerType.Keyboard:
                        m_hasKeyboard = true;
                        break;
                    case ControllerType.Mouse:
                        m_hasMouse = true;
                        break;
                    case ControllerType.Joystick:
                        Joystick joystick = (Joystick)controller;
                        if (removeFromOtherPlayers)
                        {
                            foreach (Player other in ReInput.AllPlayers)
                            {
                                if (other != m_player)
                                {
                                    other.controllers.m_joysticks.Remove(joystick);
                                }
                            }
                        }
                        if (!m_joysticks.Contains(joystick))
                        {
                            m_joysticks.Add(joystick);
                        }
                        break;
                }
            }

            public void RemoveController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                        m_hasKeyboard = false;
                        break;
                    case ControllerType.Mouse:
                        m_hasMouse = false;
                        break;
                    case ControllerType.Joystick:
                        m_joysticks.RemoveAll(j => j.id == controllerId);
                        break;
                }
                if (m_lastActiveController != null && m_lastActiveController.type == controllerType && m_lastActiveController.id == controllerId)
                {
                    m_lastActiveController = null;
                }
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                foreach (Controller controller in Assigned)
                {
                    if (controller.type == controllerType && controller.id == controllerId)
                    {
                        return controller;
                    }
                }
                return null;
            }

            public Controller GetLastActiveController()
            {
                return m_lastActiveController;
            }

            public void AddLastActiveControllerChangedDelegate(PlayerActiveControllerChangedDelegate callback)
            {
                m_lastActiveControllerChanged += callback;
            }

            public void ClearLastActiveControllerChangedDelegates()
            {
                m_lastActiveControllerChanged = null;
            }

            internal IEnumerable<Controller> Assigned
            {
                get
                {
                    if (m_hasKeyboard)
                    {
                        yield return ReInput.controllers.Keyboard;
                    }
                    if (m_hasMouse)
                    {
                        yield return ReInput.controllers.Mouse;
                    }
                    for (int i = 0; i < m_joysticks.Count; i++)
                    {
                        yield return m_joysticks[i];
                    }
                }
            }

            internal void OnControllerUsed(Controller controller)
            {
                if (GetController(controller.type, controller.id) == null || m_lastActiveController == controller)
                {
                    return;
                }
                m_lastActiveController = controller;
                if (m_lastActiveControllerChanged != null)
                {
                    m_lastActiveControllerChanged(m_player, controller);
                }
            }
        }
    }
}
