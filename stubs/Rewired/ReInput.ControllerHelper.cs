// Stand-in for the Rewired input package: Rewired.ReInput.ControllerHelper, every controller of the session. The host connects and disconnects joysticks here, which raises ReInput's connect and disconnect events.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static partial class ReInput
    {
        public class ControllerHelper
        {
            private Keyboard m_keyboard = new Keyboard();
            private Mouse m_mouse = new Mouse();
            private readonly List<Joystick> m_joysticks = new List<Joystick>();
            private int m_nextJoystickId;
            internal Controller m_lastActiveController;

            public Keyboard Keyboard
            {
                get { return m_keyboard; }
            }

            public Mouse Mouse
            {
                get { return m_mouse; }
            }

            public IList<Joystick> Joysticks
            {
                get { return m_joysticks.AsReadOnly(); }
            }

            public string[] GetJoystickNames()
            {
                string[] names = new string[m_joysticks.Count];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = m_joysticks[i].name;
                }
                return names;
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                        return controllerId == 0 ? m_keyboard : null;
                    case ControllerType.Mouse:
                        return controllerId == 0 ? m_mouse : null;
                    case ControllerType.Joystick:
                        return m_joysticks.Find(j => j.id == controllerId);
                }
                return null;
            }

            public Controller GetLastActiveController()
            {
                return m_lastActiveController;
            }

            /// <summary>True while any action is held on any controller.</summary>
            public bool GetAnyButton()
            {
                if (m_keyboard.GetAnyButton() || m_mouse.GetAnyButton())
                {
                    return true;
                }
                for (int i = 0; i < m_joysticks.Count; i++)
                {
                    if (m_joysticks[i].GetAnyButton())
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>Plugs in a joystick (ids count up from 0) and raises ControllerConnectedEvent.</summary>
            public Joystick ConnectJoystick(string name, Guid hardwareTypeGuid, bool supportsVibration)
            {
                Joystick joystick = new Joystick(m_nextJoystickId++, name, hardwareTypeGuid, supportsVibration);
                m_joysticks.Add(joystick);
                RaiseConnected(joystick);
                return joystick;
            }

            /// <summary>Unplugs a joystick and raises ControllerDisconnectedEvent; players keep it until the game removes it.</summary>
            public void DisconnectJoystick(Joystick joystick)
            {
                if (!m_joysticks.Remove(joystick))
                {
                    return;
                }
                joystick.m_isConnected = false;
                if (m_lastActiveController == joystick)
                {
                    m_lastActiveController = null;
                }
                RaiseDisconnected(joystick);
            }

            internal void Reset()
            {
                m_keyboard = new Keyboard();
                m_mouse = new Mouse();
                m_joysticks.Clear();
                m_nextJoystickId = 0;
                m_lastActiveController = null;
            }
        }
    }
}
