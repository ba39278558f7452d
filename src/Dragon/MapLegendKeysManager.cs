/*
 * Shows the map legend entries for a list of key options. All four keys are hidden first, then
 * each listed option turns its key on. The two shop keys appear only once the player's last
 * completed objective has reached a set point in the objective order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class MapLegendKeysManager : MonoBehaviour
    {
        public void SetValues(List<MapKeyOptions> options)
        {
            m_bossKey.SetActive(false);
			m_shopKey.SetActive(false);
			m_objectiveKey.SetActive(false);
			m_shopGobberKey.SetActive(false);

			// Duplicate options just reactivate the same key; an empty list leaves every key
			// hidden.
			for (int i = 0; i < options.Count; i++)
			{
				switch (options[i])
				{
					case MapKeyOptions.Boss:
						m_bossKey.SetActive(true);
						break;

					case MapKeyOptions.Shop:
						PlayerProgress.ObjectiveCompleted currentOBJ = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
						// Compares objectives by their numeric order, so the shop key appears from
						// the first return to the campsite onward.
						if ((int)currentOBJ >= (int)(PlayerProgress.ObjectiveCompleted.HavenholmeCampsiteFirstReturn))
						{
							m_shopKey.SetActive(true);
						}
						break;

                    case MapKeyOptions.ShopGobber:
                        PlayerProgress.ObjectiveCompleted currentOBJGobber = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
                        // Same ordinal comparison as the shop key, with BloodBriarFlight as the
                        // threshold.
                        if ((int)currentOBJGobber >= (int)(PlayerProgress.ObjectiveCompleted.BloodBriarFlight))
                        {
                            m_shopGobberKey.SetActive(true);
                        }
                        break;

					case MapKeyOptions.Objective:
						m_objectiveKey.SetActive(true);
						break;
				}
			}
        }

        [SerializeField] private GameObject m_bossKey;
        [SerializeField] private GameObject m_shopKey;
        [SerializeField] private GameObject m_shopGobberKey;
        [SerializeField] private GameObject m_objectiveKey;
    }
}
