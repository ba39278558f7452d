/*
 * Loads a character's audio bank in Awake. On each enable it fetches that bank's VO identifier and
 * passes it to every FabricVOSoundBehaviour on the attached Animator, so their voice event IDs
 * carry the prefix. Unity runs Awake before OnEnable on the same component, so the animator is
 * cached before it is needed.
 */
using Fabric;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class LoadAudioBanks : MonoBehaviour
    {
        [SerializeField]
        private AudioBankEntry m_audioBank;

        /// <summary>
        /// Shown read-only in the inspector and filled at runtime. It stays empty when there is no
        /// loader instance or no bank, and then behaviours look up unprefixed event names.
        /// </summary>
        [SerializeField, ReadOnly]
        private string m_voIdentifier = string.Empty;

        public string VOIdentifier { get { return m_voIdentifier; } }

        private Animator m_animator;

        private void Awake()
        {
            if (DragonAudioBankLoader.HasInstance && m_audioBank != null)
            {
                DragonAudioBankLoader.Instance.LoadBanks(m_audioBank);
            }
            m_animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            if (DragonAudioBankLoader.HasInstance && m_audioBank != null)
            {
                // Refreshed on every enable, not only once, so a re-enabled object picks up the
                // loader's current identifier.
                m_voIdentifier = DragonAudioBankLoader.Instance.GetVOIdentifier(m_audioBank);
            }

            if (m_animator != null)
            {
                FabricVOSoundBehaviour[] behaviours = m_animator.GetBehaviours<FabricVOSoundBehaviour>();
                for (int i = 0, len = behaviours.Length; i < len; ++i)
                {
                    behaviours[i].SetVOIdentifier(m_voIdentifier);
                }

            }
        }
    }
}
