// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect (holds its scroll position).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        /// <summary>
        /// Kept apart from content, which never moves; Unity moves content to match.
        /// </summary>
        private Vector2 m_NormalizedPosition = Vector2.zero;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
        }
    }
}
