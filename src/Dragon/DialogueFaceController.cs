using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Shows the portraits of the characters in a visual dialogue line, one on each side of the
    /// dialogue box. A character can name a companion, such as a rider's dragon, who is shown on
    /// the other side. Registers itself with the dialogue executor while enabled.
    /// </summary>
    public class DialogueFaceController : BaseObject
    {
        [Serializable]
        private class EmotionPortrait
        {
            public string emotionID;
            public Sprite portrait;
        }

        [Serializable]
        private class ParticipantPortraits
        {
            public string participantID;
            public string companionID;
            public Sprite defaultPortrait;
            public EmotionPortrait[] emotions;
        }

        [SerializeField]
        private Image m_leftPortrait = null;

        [SerializeField]
        private Image m_rightPortrait = null;

        [SerializeField]
        private ParticipantPortraits[] m_participants = null;

        /// <summary>
        /// Shows the participant's portrait for the emotion on the given side; an emotion without
        /// its own portrait uses the participant's default one. Default location means the left
        /// side.
        /// </summary>
        public void InitializePortrait(string participant, PortraitLocation location, string emotion)
        {
            ParticipantPortraits portraits = GetPortraits(participant);

            if (portraits == null)
            {
                Debug.LogWarning(string.Format("[Dialogue] No portraits for participant \"{0}\".", participant));
                return;
            }

            Image image = location == PortraitLocation.Right ? m_rightPortrait : m_leftPortrait;

            if (image == null)
            {
                return;
            }

            image.sprite = GetPortrait(portraits, emotion);
            image.gameObject.SetActive(image.sprite != null);
        }

        public bool HasCompanion(string participant, out string companion)
        {
            ParticipantPortraits portraits = GetPortraits(participant);

            companion = portraits != null && !string.IsNullOrEmpty(portraits.companionID) ? portraits.companionID : string.Empty;

            return !string.IsNullOrEmpty(companion);
        }

        /// <summary>
        /// Hides both portraits once a line is hidden, so the next line starts with an empty box.
        /// </summary>
        public void ResetParticipants()
        {
            ResetPortrait(m_leftPortrait);
            ResetPortrait(m_rightPortrait);
        }

        protected override void Awake()
        {
            base.Awake();

            ResetParticipants();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (DialogueExecutor.Instance != null)
            {
                DialogueExecutor.Instance.RegisterFaceController(this);
            }
        }

        private ParticipantPortraits GetPortraits(string participant)
        {
            if (m_participants == null || string.IsNullOrEmpty(participant))
            {
                return null;
            }

            for (int i = 0; i < m_participants.Length; i++)
            {
                if (m_participants[i] != null && m_participants[i].participantID == participant)
                {
                    return m_participants[i];
                }
            }

            return null;
        }

        private Sprite GetPortrait(ParticipantPortraits portraits, string emotion)
        {
            if (portraits.emotions != null)
            {
                for (int i = 0; i < portraits.emotions.Length; i++)
                {
                    if (portraits.emotions[i] != null && portraits.emotions[i].emotionID == emotion && portraits.emotions[i].portrait != null)
                    {
                        return portraits.emotions[i].portrait;
                    }
                }
            }

            return portraits.defaultPortrait;
        }

        private void ResetPortrait(Image image)
        {
            if (image != null)
            {
                image.sprite = null;
                image.gameObject.SetActive(false);
            }
        }
    }
}
