/*
 * Represents one region on the map UI. It caches its RectTransform and CanvasGroup in Awake,
 * answers whether it stands for a given region or the active one, and dims or hides itself through
 * SetActive.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class MapRegionUI : MonoBehaviour
    {
        public bool RegionMatchesLevelRegion(Region region)
        {
            return m_region == region;
        }

        public MapRegionStorage RegionStorage
        {
            get { return m_regionStorage; }
        }

        public RectTransform RectTransform
        {
            get { return m_rectTransform; }
        }

		[SerializeField] private Region m_region;

        /// <summary>
        /// master copy of the account
        /// </summary>
		[SerializeField, HideInInspector] private MapRegionStorage m_regionStorage;

        private RectTransform m_rectTransform;
		private CanvasGroup m_canvasGroup;

		private void Awake()
		{
			m_rectTransform = GetComponent<RectTransform>();
			m_canvasGroup = GetComponent<CanvasGroup>();
		}

		private void OnEnable()
		{

		}

		public bool IsCurrentRegion()
        {
			if (m_region == RegionManager.Instance.ActiveRegion)
			{
				return true;
			}

            return false;
        }

		public void SetActive(bool active)
		{
			if (m_canvasGroup != null)
			{
				// A CanvasGroup keeps an inactive region visible at 0.35 alpha; otherwise the
				// object is disabled.
				m_canvasGroup.alpha = active ? 1f : 0.35f;
			}
			else
			{
				gameObject.SetActive(active);
			}
		}
	}
}
