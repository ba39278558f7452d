// Stand-in for the Rewired input package: a player's bindings for one controller (or, with controller id -1, every controller of a type) in one map category. Actions bound only in disabled maps do not reach the player.
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMap
    {
        private readonly ControllerType m_controllerType;
        private readonly int m_controllerId;
        private readonly int m_categoryId;
        private readonly List<ActionElementMap> m_maps = new List<ActionElementMap>();

        public bool enabled = true;

        public ControllerMap(ControllerType controllerType, int controllerId, int categoryId)
        {
            m_controllerType = controllerType;
            m_controllerId = controllerId;
            m_categoryId = categoryId;
        }

        public ControllerType controllerType
        {
            get { return m_controllerType; }
        }

        public int controllerId
        {
            get { return m_controllerId; }
        }

        public int categoryId
        {
            get { return m_categoryId; }
        }

        public ActionElementMap CreateElementMap(int actionId, int elementIdentifierId)
        {
            ActionElementMap map = new ActionElementMap(this, actionId, elementIdentifierId);
            m_maps.Add(map);
            return map;
        }

        internal bool AppliesTo(ControllerType type, int controllerId)
        {
            return m_controllerType == type && (m_controllerId < 0 || m_controllerId == controllerId);
        }

        internal ActionElementMap GetFirstWithAction(int actionId)
        {
            for (int i = 0; i < m_maps.Count; i++)
            {
                if (m_maps[i].actionId == actionId)
                {
                    return m_maps[i];
                }
            }
            return null;
        }
    }
}
