// Stand-in for the Rewired input package: one binding of an action to a controller element inside a controller map.
namespace Rewired
{
    public class ActionElementMap
    {
        private readonly ControllerMap m_controllerMap;
        private readonly int m_actionId;
        private readonly int m_elementIdentifierId;

        internal ActionElementMap(ControllerMap controllerMap, int actionId, int elementIdentifierId)
        {
            m_controllerMap = controllerMap;
            m_actionId = actionId;
            m_elementIdentifierId = elementIdentifierId;
        }

        public ControllerMap controllerMap
        {
            get { return m_controllerMap; }
        }

        public int actionId
        {
            get { return m_actionId; }
        }

        public int elementIdentifierId
        {
            get { return m_elementIdentifierId; }
        }
    }
}
