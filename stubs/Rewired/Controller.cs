// Stand-in for the Rewired input package: Rewired.Controller. It is also the stand-in input device: the host or a test presses and releases actions and moves axes on it (Press/Release/SetAxis, by action id or name); players read them through the controllers assigned to them. A press is seen from the next frame on (Time.frameCount + 1), as Rewired reads devices at the start of a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Controller
    {
        private class ActionState
        {
            public bool down;
            public int pressFrame = int.MinValue;
            public int releaseFrame = int.MinValue;
            public float axis;
        }

        private readonly int m_id;
        private readonly string m_name;
        private readonly ControllerType m_type;
        private readonly string m_hardwareIdentifier;
        private readonly Dictionary<int, ActionState> m_actions = new Dictionary<int, ActionState>();
        internal bool m_isConnected = true;

        protected Controller(int id, string name, ControllerType type, string hardwareIdentifier)
        {
            m_id = id;
            m_name = name;
            m_type = type;
            m_hardwareIdentifier = hardwareIdentifier;
        }

        public int id
        {
            get { return m_id; }
        }

        public string name
        {
            get { return m_name; }
        }

        public ControllerType type
        {
            get { return m_type; }
        }

        public string hardwareIdentifier
        {
            get { return m_hardwareIdentifier; }
        }

        public bool isConnected
        {
            get { return m_isConnected; }
        }

        /// <summary>True when any action was pressed on this controller this frame.</summary>
        public bool GetAnyButtonDown()
        {
            foreach (KeyValuePair<int, ActionState> pair in m_actions)
            {
                if (IsDownEdge(pair.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>True while any action is held on this controller.</summary>
        public bool GetAnyButton()
        {
            foreach (KeyValuePair<int, ActionState> pair in m_actions)
            {
                if (IsHeld(pair.Value))
                {
                    return true;
                }
            }
            return false;
        }

        public void Press(int actionId)
        {
            ActionState state = GetState(actionId);
            if (!state.down)
            {
                state.down = true;
                state.pressFrame = Time.frameCount + 1;
            }
            ReInput.OnControllerUsed(this);
        }

        public void Release(int actionId)
        {
            ActionState state = GetState(actionId);
            if (state.down)
            {
                state.down = false;
                // A press and release before the same frame still shows one frame held.
                state.releaseFrame = Math.Max(Time.frameCount + 1, state.pressFrame + 1);
            }
        }

        /// <summary>Moves an axis action; the value stays until set again (0 is at rest).</summary>
        public void SetAxis(int actionId, float value)
        {
            GetState(actionId).axis = Mathf.Clamp(value, -1f, 1f);
            if (value != 0f)
            {
                ReInput.OnControllerUsed(this);
            }
        }

        internal bool GetButton(int actionId)
        {
            ActionState state;
            return m_actions.TryGetValue(actionId, out state) && (IsHeld(state) || state.axis != 0f);
        }

        internal bool GetButtonDown(int actionId)
        {
            ActionState state;
            return m_actions.TryGetValue(actionId, out state) && IsDownEdge(state);
        }

        internal bool GetButtonUp(int actionId)
        {
            ActionState state;
            return m_actions.TryGetValue(actionId, out state) && Time.frameCount == state.releaseFrame && state.releaseFrame > state.pressFrame;
        }

        /// <summary>The axis value, or 1 while the action is held as a button with the axis at rest.</summary>
        internal float GetAxis(int actionId)
        {
            ActionState state;
            if (!m_actions.TryGetValue(actionId, out state))
            {
                return 0f;
            }
            if (state.axis != 0f)
            {
                return state.axis;
            }
            return IsHeld(state) ? 1f : 0f;
        }

        internal IEnumerable<int> ActionIds
        {
            get { return m_actions.Keys; }
        }

        private ActionState GetState(int actionId)
        {
            ActionState state;
            if (!m_actions.TryGetValue(actionId, out state))
            {
                state = new ActionState();
                m_actions.Add(actionId, state);
            }
            return state;
        }

        private static bool IsDownEdge(ActionState state)
        {
            return Time.frameCount == state.pressFrame;
        }

        private static bool IsHeld(ActionState state)
        {
            int now = Time.frameCount;
            if (now < state.pressFrame)
            {
                return false;
            }
            return state.down || (state.releaseFrame > state.pressFrame && now < state.releaseFrame);
        }
    }
}
