using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Receives sound animation events and posts them to Fabric, from m_playFromThisGameObject when
    /// set and from this object otherwise.
    /// </summary>
    public class AnimSoundTrigger : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_playFromThisGameObject;

        private GameObject m_soundSource;

        protected virtual void Awake()
        {
            m_soundSource = m_playFromThisGameObject != null ? m_playFromThisGameObject : gameObject;
        }

        public void PlayAnimationSndEvent(string sndAnimEvent)
        {
            if (Fabric.EventManager.Instance == null || string.IsNullOrEmpty(sndAnimEvent))
            {
                return;
            }
            Fabric.EventManager.Instance.PostEvent(sndAnimEvent, Fabric.EventAction.PlaySound, null, m_soundSource);
        }
    }
}
