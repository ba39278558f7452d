// Stand-in for the Rewired input package: Rewired.Player.ControllerHelper.MapHelper, a player's controller maps. The host adds maps (AddMap); the game finds bindings and enables maps by category.
using System.Collections.Generic;

namespace Rewired
{
    public partial class Player
    {
        public partial class ControllerHelper
        {
            public class MapHelper
            {
                private readonly List<ControllerMap> m_maps = new List<ControllerMap>();

                public void AddMap(ControllerMap map)
                {
                    m_maps.Add(map);
                }

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    for (int i = 0; i < m_maps.Count; i++)
                    {
                        if (m_maps[i].categoryId == categoryId)
                        {
                            m_maps[i].enabled = state;
                        }
                    }
                }

                public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
                {
                    return FindFirst(controllerType, -1, actionId, skipDisabledMaps);
                }

                public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int controllerId, int actionId, bool skipDisabledMaps)
                {
                    return FindFirst(controllerType, controllerId, actionId, skipDisabledMaps);
                }

                /// <summary>An action no map of the controller binds reads freely; a bound one needs an enabled map.</summary>
                internal bool IsActionEnabled(Controller controller, int actionId)
                {
                    bool bound = false;
                    for (int i = 0; i < m_maps.Count; i++)
                    {
                        ControllerMap map = m_maps[i];
                        if (map.AppliesTo(controller.type, controller.id) && map.GetFirstWithAction(actionId) != null)
                        {
                            if (map.enabled)
                            {
                                return true;
                            }
                            bound = true;
                        }
                    }
                    return !bound;
                }

                private ActionElementMap FindFirst(ControllerType controllerType, int controllerId, int actionId, bool skipDisabledMaps)
                {
                    for (int i = 0; i < m_maps.Count; i++)
                    {
                        ControllerMap map = m_maps[i];
                        if (map.controllerType != controllerType || (skipDisabledMaps && !map.enabled))
                        {
                            continue;
                        }
                        if (controllerId >= 0 && map.controllerId >= 0 && map.controllerId != controllerId)
                        {
                            continue;
                        }
                        ActionElementMap elementMap = map.GetFirstWithAction(actionId);
                        if (elementMap != null)
                        {
                            return elementMap;
                        }
                    }
                    return null;
                }
            }
        }
    }
}
