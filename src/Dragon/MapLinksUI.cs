/*
 * A map link that counts as visible only when every region in its stored list has been visited;
 * SetActive dims or hides it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Sellaren.Dragon
{
    public class MapLinksUI : MonoBehaviour
    {
        [SerializeField] List<Region> m_regions;

        /// <summary>
        ///  Master copt of the account
        /// </summary>
        [SerializeField, HideInInspector] private List<MapRegionStorage> m_regionsStorage;

        CanvasGroup m_canvasGroup;

        private void Awake()
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public bool IsLinkVisible()
        {
            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

            // An empty storage list makes the link visible.
            for (int i = 0; i < m_regionsStorage.Count; i++)
            {
                if (!playerProgress.CheckRegionVisited(m_regionsStorage[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public void SetActive(bool active)
        {
            if ( m_canvasGroup != null )
            {
                // With a CanvasGroup, an inactive link stays on screen at 0.35 alpha; without one,
                // the object is switched off.
                m_canvasGroup.alpha = active ? 1f : 0.35f;
            }
            else
            {
                gameObject.SetActive(active);
            }                  
        }
    }

    /// <summary>
    /// Wraps a region list so it can be serialized as a single field.
    /// </summary>
    [Serializable]
    public class ListOfRegions
    {
        public List<Region> regionsInLevel;
    }
}
