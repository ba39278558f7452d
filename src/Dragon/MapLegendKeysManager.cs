using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class MapLegendKeysManager : MonoBehaviour
    {
        /// <summary>
        /// Hides all keys first so keys from an earlier call do not stay visible. Duplicate options
        /// are harmless.
        /// </summary>
        public void SetValues(List<MapKeyOptions> options)
        {
            m_bossKey.SetActive(false);
			m_shopKey.SetActive(false);
			m_objectiveKey.SetActive(false);
			m_shopGobberKey.SetActive(false);

			for (int i = 0; i < options.Count; i++)
			{
				switch (options[i])
				{
					case MapKeyOptions.Boss:
						m_bossKey.SetActive(true);
						break;

					case MapKeyOptions.Shop:
						DragonStage currentOBJ = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
						// Compares DragonStage by its numeric order, so the shop key appears from
						// DroghmAdvisor onward. Reordering that enum changes which stages pass.
						if ((int)currentOBJ >= (int)(DragonStage.DroghmAdvisor))
						{
							m_shopKey.SetActive(true);
						}
						break;

                    case MapKeyOptions.ShopGobber:
                        DragonStage currentOBJGobber = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
                        if ((int)currentOBJGobber >= (int)(DragonStage.BloodBriarHunting))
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
