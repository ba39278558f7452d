// Stand-in for the Rewired input package: Rewired.Player. Reads actions from the controllers assigned to it (see Controller); an action bound in the player's controller maps only reads through an enabled map.
using UnityEngine;

namespace Rewired
{
    public partial class Player
    {
        private readonly ControllerHelper m_controllers;

        internal Player()
        {
            m_controllers = new ControllerHelper(this);
        }

        public ControllerHelper controllers
        {
            get { return m_controllers; }
        }

        public bool GetButton(int actionId)
        {
            foreach (Controller controller in m_controllers.Assigned)
            {
                if (controller.GetButton(actionId) && m_controllers.maps.IsActionEnabled(controller, actionId))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GetButtonDown(int actionId)
        {
            foreach (Controller controller in m_controllers.Assigned)
            {
                if (controller.GetButtonDown(actionId) && m_controllers.maps.IsActionEnabled(controller, actionId))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GetButtonUp(int actionId)
        {
            foreach (Controller controller in m_controllers.Assigned)
            {
                if (controller.GetButtonUp(actionId) && m_controllers.maps.IsActionEnabled(controller, actionId))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GetAnyButtonDown()
        {
            foreach (Controller controller in m_controllers.Assigned)
            {
                foreach (int actionId in controller.ActionIds)
                {
                    if (controller.GetButtonDown(actionId) && m_controllers.maps.IsActionEnabled(controller, actionId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The value of largest magnitude among the player's controllers.</summary>
        public float GetAxis(int actionId)
        {
            float value = 0f;
            foreach (Controller controller in m_controllers.Assigned)
            {
                float controllerValue = controller.GetAxis(actionId);
                if (Mathf.Abs(controllerValue) > Mathf.Abs(value) && m_controllers.maps.IsActionEnabled(controller, actionId))
                {
                    value = controllerValue;
                }
            }
            return value;
        }

        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
        {
            return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        }
    }
}
