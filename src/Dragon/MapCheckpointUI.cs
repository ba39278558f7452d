/*
 * Represents one fast-travel checkpoint on the map: it spawns its own icon, tracks whether its
 * region has been visited, and links to neighbouring checkpoints through optional prev and next
 * references. CheckToUnlock must run before IsUnlocked, GetPrev or GetNext are read, because they
 * use the cached m_isUnlocked and not the player's progress. GetPrev and GetNext also set the
 * icon's arrows as a side effect, which ShowIcon relies on to refresh them before showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Sellaren.Dragon
{
    public class MapCheckpointUI : MonoBehaviour
    {
        public MapRegionStorage RegionStorage
        {
            get { return m_regionStorage; }
        }

        public RectTransform RectTransform
        {
            get { return m_rectTransform; }
        }

		[SerializeField] private Region m_region;
		[SerializeField] private String m_checkpointID;

		//chekpoint uiIcon
		[SerializeField] private GameObject m_checkpointIconPrefab;

        /// <summary>
        /// Optional association of a specific chekpont to another
        /// </summary>
		[SerializeField] private MapCheckpointUI m_prev;
		[SerializeField] private MapCheckpointUI m_next;

        /// <summary>
        /// Master copt of the account
        /// </summary>
		[SerializeField, HideInInspector] private MapRegionStorage m_regionStorage;

		/// <summary>
		/// Extra Regions from this Checkpoint Definition
		/// </summary>
		[SerializeField] private List<Region> m_extraRegions = new List<Region>();

		/// <summary>
		/// When set, IsCurrentRegion also accepts any region in m_extraRegions; when clear, that
		/// list is ignored.
		/// </summary>
		[SerializeField] private bool m_hasMoreRegions;

        private RectTransform m_rectTransform;
        private bool m_isUnlocked = false;
        private MapCheckpointsUIIcon m_icon;

		private void Awake()
		{
			m_rectTransform = GetComponent<RectTransform>();

            //instantitate this chekpoint UIiCon
            GameObject iconsContainer = (GameObject)GameObject.Instantiate(m_checkpointIconPrefab);
            if (iconsContainer)
            {
                // worldPositionStays is false, so the icon keeps its prefab-local layout and sits
                // at this checkpoint's origin.
                iconsContainer.transform.SetParent(transform, false);
                iconsContainer.transform.localPosition = Vector3.zero;

                // Without a MapCheckpointsUIIcon component m_icon stays null, and every icon call
                // in this class is then skipped.
                m_icon = iconsContainer.GetComponent<MapCheckpointsUIIcon>();
            }
		}

		private void OnEnable()
		{
		}

        public bool IsCurrentRegion()
        {
			// Example: if m_region differs from the active region but the active region is listed
			// in m_extraRegions, the result is true only when m_hasMoreRegions is set.
			if (m_hasMoreRegions)
			{
				if( m_region == RegionManager.Instance.ActiveRegion )
				{
					return true;
				}
				else
				{
					if (m_extraRegions != null)
					{
						for (int i = 0; i < m_extraRegions.Count; i++)
						{
							if (m_extraRegions[i] == RegionManager.Instance.ActiveRegion)
							{
								return true;
							}
						}
					}
				}

				return false;
			}
			else
			{
				if (m_region == RegionManager.Instance.ActiveRegion)
				{
					return true;
				}
			}

            return false;
        }

        public bool IsInSpecifiedRegion(MapRegionUI mapRegion)
        {
            // Only the primary m_region is compared; extra regions are not considered.
            return mapRegion.RegionMatchesLevelRegion(m_region);
        }

		public bool CheckToUnlock()
		{
            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			// Unlock state is recomputed from visited-region progress on each call, and the icon
			// is told whether it may animate at all.
			if( playerProgress.CheckRegionVisited(m_regionStorage) )
			{
				m_isUnlocked = true;
			}
            else
			{
				m_isUnlocked = false;
			}
        
            if( m_icon )
            {
                m_icon.SetToShow(m_isUnlocked);
            }
			
            return m_isUnlocked;
		}

        public bool IsUnlocked
        {
            get { return m_isUnlocked; }
        }

        /// <summary>
        /// Returns prev checkpoint. If prev is not unlocked iterate in prev to find next prev that is unlocked. 
        /// </summary>
        /// <returns></returns>
        public MapCheckpointUI GetPrev()
        {
            // Trace: if prev B is locked and B's prev C is unlocked, the walk returns C and shows
            // the left arrow; if every earlier link is locked, it returns null and hides the
            // arrow.
            if( m_prev != null )
            {
                if( m_prev.IsUnlocked )
                {
                    if (m_icon)
                    {
                        m_icon.ShowArrowPrev(true);
                    }
                    return m_prev;
                }
                else
                {
                    MapCheckpointUI foundPrev = m_prev.Prev;
                    while( foundPrev != null )
                    {
                        if( !foundPrev.IsUnlocked )
                        {
                            foundPrev = foundPrev.Prev;
                        }
                        else
                        {
                            break;
                        }                        
                    }

                    if (m_icon)
                    {
                        m_icon.ShowArrowPrev(foundPrev != null);
                    }
                    return foundPrev;
                }
            }


            if (m_icon)
            {
                m_icon.ShowArrowPrev(false);
            }
            return null;
        }

        /// <summary>
        /// Returns next checkpoint. If next is not unlocked iterate in next to find next next that is unlocked. 
        /// </summary>
        /// <returns></returns>
        public MapCheckpointUI GetNext()
        {
            // Same walk as GetPrev, but along m_next and driving the right arrow.
            if (m_next != null)
            {
                if (m_next.IsUnlocked)
                {
                    if (m_icon)
                    {
                        m_icon.ShowArrowNext(true);
                    }
                    return m_next;
                }
                else
                {
                    MapCheckpointUI foundNext = m_next.Next;
                    while (foundNext != null)
                    {
                        if (!foundNext.IsUnlocked)
                        {
                            foundNext = foundNext.Next;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (m_icon)
                    {
                        m_icon.ShowArrowNext(foundNext != null);
                    }
                    return foundNext;
                }
            }

            if (m_icon)
            {
                m_icon.ShowArrowNext(false);
            }
            return null;
        }

        /// <summary>
        /// These protected accessors let the walks in GetPrev and GetNext follow the links of other
        /// checkpoints.
        /// </summary>
        protected MapCheckpointUI Prev
        {
            get { return m_prev; }
        }

        protected MapCheckpointUI Next
        {
            get { return m_next; }
        }

        public string CheckpointID
        {
            get { return m_checkpointID; }
        }

        public void SetSelected()
        {
            if (m_icon)
            {
                m_icon.SetSelected(true);
            }
        }

        public void ClearSelection()
        {
            if (m_icon)
            {
                m_icon.SetSelected(false);
            }
        }

        public void ShowIcon(bool isShowing)
        {
            if (m_icon)
            {
                if (isShowing)
                {
                    // The results are discarded; these calls only refresh the arrows before the
                    // icon animates in.
                    GetNext();
                    GetPrev();
                    m_icon.Show();
                }
                else
                {
                    m_icon.Hide();
                }
            }
        }
    }
}
