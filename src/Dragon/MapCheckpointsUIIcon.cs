/*
 * Drives one checkpoint icon's animator and its two direction arrows. SetToShow gates Show and
 * Hide, so an icon never set to show ignores both, while the arrows and selection respond
 * regardless.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class MapCheckpointsUIIcon : MonoBehaviour
    {
        [SerializeField] private Animator m_animator;

        [SerializeField] private GameObject m_leftArrow;
        [SerializeField] private GameObject m_rightArrow;

        /// <summary>
        /// Hashed once per instance, so the animator is driven by ID rather than by string on each
        /// call.
        /// </summary>
        private int m_animatorShowID = Animator.StringToHash("Show");
        private int m_animatorHideID = Animator.StringToHash("Hide");
        private int m_animatorSelectID = Animator.StringToHash("Selected");

        private bool m_showingLeft;
        private bool m_showingRight;
        private bool m_isShowing;

        public void ShowArrowPrev(bool showLeft)
        {
            m_showingLeft = showLeft;
            m_leftArrow.SetActive(m_showingLeft);
        }

        public void ShowArrowNext(bool showRight)
        {
            m_showingRight = showRight;
            m_rightArrow.SetActive(m_showingRight);
        }

        public void SetToShow(bool isShowing)
        {
            m_isShowing = isShowing;
        }

        public void Show()
        {
            if( m_isShowing )
            {
                // Resetting the opposite trigger stops a pending Hide from firing after this Show;
                // Hide does the reverse and also clears the selected flag.
                m_animator.ResetTrigger(m_animatorHideID);
                m_animator.SetTrigger(m_animatorShowID);
            }
        }

        public void Hide()
        {
            if (m_isShowing)
            {
                m_animator.SetBool(m_animatorSelectID, false);
                m_animator.ResetTrigger(m_animatorShowID);
                m_animator.SetTrigger(m_animatorHideID);
            }
        }

        public void SetSelected(bool selected)
        {
            m_animator.SetBool(m_animatorSelectID, selected);
        }

    }
}
