/*
 * Shows a save slot's hearts and played time inside an option spinner. Awake builds a fixed set of
 * hidden heart objects for the human row and another for the dragon row. SetHearts then shows the
 * first N of each by toggling them, never creating or destroying objects. A negative dragon count
 * hides the dragon row, and a new game hides both rows.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using TMPro;
    using System.Collections.Generic;
    using System;

    public class SaveSlotUIOption : OptionSpinner
    {
        /// <summary>
        /// Counts last drawn, capped at the maxima; SetHearts compares against them to skip
        /// redraws.
        /// </summary>
        private int m_humanHeartsCount;
        private int m_dragonHeartsCount;

        [SerializeField]
        private int m_maxHumanHearts = 10;
        [SerializeField]
        private int m_maxDragonHearts = 10;
        [SerializeField]
        private TextMeshProUGUI m_playedTime;
        [SerializeField]
        private GameObject m_humanHeartsHolder;
        [SerializeField]
        private GameObject m_dragonHeartsHolder;
        [SerializeField]
        private GameObject m_humanHealthMainObject;
        [SerializeField]
        private GameObject m_dragonHealthMainObject;
        [SerializeField]
        private GameObject m_heartsPrefab;

        private List<GameObject> m_humanHearts;
        private List<GameObject> m_dragonHearts;

        protected override void Awake()
        {
            base.Awake();
            m_humanHearts = new List<GameObject>();
            m_dragonHearts = new List<GameObject>();

            // Heart objects are created only here; the two maxima also bound every later loop, so
            // they must not change after Awake.
            for (int i = 0; i < m_maxHumanHearts; i++)
            {
                GameObject newHeart = Instantiate(m_heartsPrefab);
                newHeart.transform.SetParent(m_humanHeartsHolder.transform, false);
                newHeart.SetActive(false);
                m_humanHearts.Add(newHeart);
            }
            for (int i = 0; i < m_maxDragonHearts; i++)
            {
                GameObject newHeart = Instantiate(m_heartsPrefab);
                newHeart.transform.SetParent(m_dragonHeartsHolder.transform, false);
                newHeart.SetActive(false);
                m_dragonHearts.Add(newHeart);
            }
        }

        public void SetHearts(bool isNewGame, int humanHearts, int dragonHearts)
        {
            m_humanHealthMainObject.SetActive(true);
            // A negative dragon count means the slot has no dragon row.
            m_dragonHealthMainObject.SetActive(dragonHearts >= 0);

            if (!isNewGame)
            {
                // Raw inputs are compared with the capped stored counts, so a value above the
                // maximum, such as 12 with max 10, redraws on every call.
                if (m_humanHeartsCount != humanHearts || m_dragonHeartsCount != dragonHearts)
                {
                    ClearHearts();
                    m_humanHeartsCount = Mathf.Min(humanHearts, m_maxHumanHearts);
                    // A negative count stays negative, so i < count is false for every heart and
                    // that row is empty.
                    m_dragonHeartsCount = Mathf.Min(dragonHearts, m_maxDragonHearts);

                    for (int i = 0; i < m_maxHumanHearts; i++)
                    {
                        m_humanHearts[i].SetActive(i < m_humanHeartsCount);
                    }
                    for (int i = 0; i < m_maxDragonHearts; i++)
                    {
                        m_dragonHearts[i].SetActive(i < m_dragonHeartsCount);
                    }

                    if (dragonHearts < 0)
                    {
                        m_dragonHealthMainObject.SetActive(false);
                    }
                    else
                    {
                        m_dragonHealthMainObject.SetActive(true);
                    }
                }
            }

            // For a new game this overrides the steps above: both rows are hidden and the counts
            // reset.
            if (isNewGame)
            {
                ClearHearts();
                m_humanHealthMainObject.SetActive(false);
                m_dragonHealthMainObject.SetActive(false);
            }
        }

        public void ClearHearts()
        {
            // Zeroed counts make the next non-zero SetHearts redraw.
            m_humanHeartsCount = 0;
            m_dragonHeartsCount = 0;

            for (int i = 0; i < m_maxHumanHearts; i++)
            {
                m_humanHearts[i].SetActive(false);
            }
            for (int i = 0; i < m_maxDragonHearts; i++)
            {
                m_dragonHearts[i].SetActive(false);
            }
        }

        public void SetPlayedTime(int minutes)
        {
            // Whole days are dropped because Hours runs from 0 to 23: 90 minutes shows "01:30",
            // but 1505 minutes (1 day, 1 hour, 5 minutes) shows "01:05".
            TimeSpan time = TimeSpan.FromMinutes(minutes);
            string str = string.Format("{0:D2}:{1:D2}", time.Hours, time.Minutes);
            m_playedTime.text = str;
        }


    }
}
