/*
 * TriggerEmote first hides every icon, then activates the first entry whose emotion id matches and
 * whose icon is set, placing it at the participant plus m_offset. LateUpdate keeps the icon there
 * each frame, and a coroutine hides it after m_displayTime seconds. m_target, m_activeIcon and
 * m_hideRoutine describe the one emote shown, and HideAll clears all three.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Shows a 2D emote icon above the dialogue participant who is speaking, for the emotion the
    /// dialogue line names. An unknown emotion or a missing participant hides the icons.
    /// </summary>
    public class EmoteController : MonoBehaviour
    {
        [System.Serializable]
        private class EmoteEntry
        {
            public string emotionID;
            public GameObject icon;
        }

        [SerializeField]
        private EmoteEntry[] m_emotes = null;

        [SerializeField]
        private Vector3 m_offset = new Vector3(0f, 2.5f, 0f);

        [SerializeField]
        private float m_displayTime = 2.0f;

        private Transform m_target;
        private GameObject m_activeIcon;
        private Coroutine m_hideRoutine;

        public void TriggerEmote(string emotionID, DialogueParticipant participant)
        {
            // Hiding first stops an earlier emote and its timer, so a new call replaces the old
            // icon even when no entry matches.
            HideAll();
            if (participant == null || string.IsNullOrEmpty(emotionID) || m_emotes == null)
            {
                return;
            }
            for (int i = 0; i < m_emotes.Length; i++)
            {
                // The first matching entry wins; later entries with the same id are never shown.
                if (m_emotes[i].icon != null && m_emotes[i].emotionID == emotionID)
                {
                    m_target = participant.transform;
                    m_activeIcon = m_emotes[i].icon;
                    m_activeIcon.transform.position = m_target.position + m_offset;
                    m_activeIcon.SetActive(true);
                    m_hideRoutine = StartCoroutine(HideAfterDelay());
                    return;
                }
            }
        }

        private void LateUpdate()
        {
            // The icon follows the participant while it is shown.
            if (m_activeIcon != null && m_target != null)
            {
                m_activeIcon.transform.position = m_target.position + m_offset;
            }
        }

        private IEnumerator HideAfterDelay()
        {
            yield return new WaitForSeconds(m_displayTime);
            // Cleared before HideAll so that HideAll does not try to stop the coroutine that is
            // running it.
            m_hideRoutine = null;
            HideAll();
        }

        private void HideAll()
        {
            if (m_hideRoutine != null)
            {
                StopCoroutine(m_hideRoutine);
                m_hideRoutine = null;
            }
            m_activeIcon = null;
            m_target = null;
            if (m_emotes == null)
            {
                return;
            }
            for (int i = 0; i < m_emotes.Length; i++)
            {
                if (m_emotes[i].icon != null)
                {
                    m_emotes[i].icon.SetActive(false);
                }
            }
        }
    }
}
