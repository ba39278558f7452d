/*
 * A pawn that loads its audio banks through the AudioBankLoader singleton during Awake and unloads
 * them in OnDestroy. One voice bank is picked at random and its objectIdentifier becomes
 * VoiceIdentifier. Every SFX bank is loaded, with a load callback attached only when there are
 * start-up event IDs to trigger. Unloading runs only while the loader instance still exists.
 */
using System;
using UnityEngine;

namespace Sellaren
{
    public class AIPawn : Pawn
    {
        [NonSerialized]
        public bool fromPool;

        [NonSerialized]
        public Habitat habitat;

        [Header("Audio Banks")]
        [SerializeField]
        private AudioBankLoaderItem[] m_voiceBanks;

        private AudioBankLoaderItem m_activeVoiceBank;

        [SerializeField]
        private AudioBankLoaderItem[] m_sfxBanks;

        private int m_loadedSfxBankCount;

        /// <summary>
        /// Stays null when no voice banks are assigned, because it is only set once a voice bank is
        /// picked.
        /// </summary>
        private string m_voiceIdentifier;

        public string VoiceIdentifier
        {
            get
            {
                return this.m_voiceIdentifier;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.LoadAudioBanks();
        }

        /// <summary>
        /// Runs from Awake after base.Awake, so the serialized bank arrays are already populated.
        /// </summary>
        protected virtual void LoadAudioBanks()
        {
            if (this.m_voiceBanks.Length > 0)
            {
                // The integer overload excludes the upper bound; with three voice banks, index is
                // 0, 1 or 2.
                int index = UnityEngine.Random.Range(0, this.m_voiceBanks.Length);
                this.m_activeVoiceBank = this.m_voiceBanks[index];
                Singleton<AudioBankLoader>.Instance.LoadBank(this.m_activeVoiceBank, null, null);
                this.m_voiceIdentifier = this.m_activeVoiceBank.objectIdentifier;
            }
            int numBanks = this.m_sfxBanks.Length;
            if (numBanks > 0)
            {
                // The load callback is attached only in this branch; without start-up event IDs,
                // banks load with no callback.
                if (this.m_sfxEventIDsToTriggerOnStart.Length > 0)
                {
                    for (int i = 0; i < numBanks; i++)
                    {
                        Singleton<AudioBankLoader>.Instance.LoadBank(this.m_sfxBanks[i], new Action<AudioBankLoaderItem>(this.OnSfxAudioBankLoaded), null);
                    }
                }
                else
                {
                    for (int j = 0; j < numBanks; j++)
                    {
                        Singleton<AudioBankLoader>.Instance.LoadBank(this.m_sfxBanks[j], null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Counts each SFX bank load callback and compares the count with the total number of SFX
        /// banks.
        /// </summary>
        private void OnSfxAudioBankLoaded(AudioBankLoaderItem bank)
        {
            this.m_loadedSfxBankCount++;
            if (this.m_loadedSfxBankCount >= this.m_sfxBanks.Length)
            {
            }
        }

        /// <summary>
        /// The voice reference is cleared after unloading, so a repeated call skips the voice bank;
        /// every SFX bank is unloaded on each call.
        /// </summary>
        protected virtual void UnloadAudioBanks()
        {
            if (this.m_activeVoiceBank != null)
            {
                Singleton<AudioBankLoader>.Instance.UnloadBank(this.m_activeVoiceBank);
                this.m_activeVoiceBank = null;
            }
            if (this.m_sfxBanks.Length > 0)
            {
                int n = this.m_sfxBanks.Length;
                for (int i = 0; i < n; i++)
                {
                    Singleton<AudioBankLoader>.Instance.UnloadBank(this.m_sfxBanks[i]);
                }
            }
        }

        protected override void OnDestroy()
        {
            // The loader may already be gone at scene unload, and its bank objects with it.
            if (Singleton<AudioBankLoader>.HasInstance)
            {
                this.UnloadAudioBanks();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Starts as an empty array rather than null, so the Length check in LoadAudioBanks can be
        /// made without a null test.
        /// </summary>
        private int[] m_sfxEventIDsToTriggerOnStart = new int[0];
    }
}
