/*
 * Posts character voice and footstep sound events through Fabric's EventManager for an animation
 * sound trigger. Awake caches the surface tracker on this object, the LoadAudioBanks in a parent,
 * and optionally a Fabric voice component found by name. Voice events are skipped while that
 * component is active, and their names get the loader's VO identifier as a prefix. Footstep events
 * are resolved to an ID from the current surface and the footstep kind, using the
 * CharacterFootstepSounds asset.
 */
using Fabric;
using UnityEngine;

namespace Sellaren.Dragon
{
    using EventManager = Fabric.EventManager;
    public class DragonCharacterAnimSoundTrigger : AnimSoundTrigger
    {
        private SurfaceTracker m_surfaceTracker;
        private LoadAudioBanks m_audioBanks;

        [SerializeField]
        private CharacterFootstepSounds m_footstepSounds;

        [SerializeField]
        private string m_chrVOComponent;
        private Fabric.Component m_fabricVoComponent;

        protected override void Awake()
        {
            base.Awake();
            m_surfaceTracker = GetComponent<SurfaceTracker>();
            m_audioBanks = GetComponentInParent<LoadAudioBanks>();
            if (!string.IsNullOrEmpty(m_chrVOComponent))
            {
                // Looked up only when a name is set; otherwise the component stays null and voice
                // lines are never blocked.
                m_fabricVoComponent = FabricManager.Instance.GetComponentByName(m_chrVOComponent);
            }
        }

        public void PlayAnimationChrVOEvent(string sndAnimVOEvent)
        {
            if (EventManager.Instance == null)
            {
                return;
            }

            // A voice line requested while the named voice component is active is dropped.
            if (m_fabricVoComponent != null && m_fabricVoComponent.IsComponentActive())
            {
                return;
            }

            string soundEventName = sndAnimVOEvent;
            if (m_audioBanks != null)
            {
                // Example: identifier "Hero_" and event "Grunt" post "Hero_Grunt". This is the
                // same prefix that LoadAudioBanks gives to each FabricVOSoundBehaviour.
                soundEventName = m_audioBanks.VOIdentifier + sndAnimVOEvent;
            }
            EventManager.Instance.PostEvent(soundEventName, EventAction.PlaySound, null, m_playFromThisGameObject);
        }

        /// <summary>
        /// sndFstepType is cast to FootstepEventType and used as an index into the footstep asset's
        /// outer array, so it must fall within that array.
        /// </summary>
        private void PlayAnimationFStepSndEvent(int sndFstepType)
        {
            if (m_footstepSounds == null)
            {
                return;
            }

            if (m_surfaceTracker == null || m_surfaceTracker.CurrentSurface == null)
            {
                return;
            }

            FootstepEventType footstepType = (FootstepEventType)sndFstepType;
            int fsEventID = m_footstepSounds.GetFootstepEventID(footstepType, m_surfaceTracker.CurrentSurface.SurfaceType);
            // Uses this object when no play-from object is set. A surface missing from the asset
            // posts event ID 0.
            EventManager.Instance.PostEvent(fsEventID, EventAction.PlaySound, null, m_playFromThisGameObject == null ? gameObject : m_playFromThisGameObject);
        }
    }
}
