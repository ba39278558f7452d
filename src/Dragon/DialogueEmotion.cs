/*
 * Holds a delay table for one emotion, with one delay per punctuation type, indexed by the integer
 * value of PunctuationType. Both constructors first fill in one entry of 0.005 for each enum
 * member. The constructor that takes an ID then overwrites every entry from the matching row of
 * the Google2u emotions table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    [Serializable]
    public class DialogueEmotion
    {
        public enum PunctuationType
        {
            None,
            FullStop,   
            Comma,
            Exclamation,
            Question,
            Ellipses
        }

        [SerializeField] private string m_id;
        [SerializeField] private List<float> m_delays;

        public DialogueEmotion()
        {
            m_delays = new List<float>();

            int punctuationTypeCount = Enum.GetValues(typeof(PunctuationType)).Length;

            for (int i = 0; i < punctuationTypeCount; i++)
            {
                m_delays.Add(0.005f);
            }
        }
        public DialogueEmotion(string emotionID)
        {
            m_delays = new List<float>();

            int punctuationTypeCount = Enum.GetValues(typeof(PunctuationType)).Length;

            for (int i = 0; i < punctuationTypeCount; i++)
            {
                m_delays.Add(0.005f);
            }

            FromRow(Google2u.Emotions.Instance.GetRow(emotionID));
        }

        public string ID
        {
            get { return m_id; }
        }

        public float GetDelay(PunctuationType punctuationType)
        {
            // Falls back to 0 when the table is missing or shorter than the enum value, so a type
            // with no slot gets no delay.
            return m_delays != null && (int)punctuationType < m_delays.Count ?
                m_delays[(int)punctuationType] :
                0.0f;
        }
        private void SetDelay(PunctuationType punctuationType, float delay)
        {
            if (m_delays == null)
            {
                m_delays = new List<float>();
            }

            if ((int)punctuationType > m_delays.Count)
            {
                m_delays.Add(0.0f);
            }

            // With the six entries the constructors create, every enum value already has a slot,
            // and this writes in place.
            m_delays[(int)punctuationType] = delay;
        }

        private void FromRow(Google2u.EmotionsRow row)
        {
            m_id = row.ID;

            SetDelay(PunctuationType.None, row.Default_Delay);
            SetDelay(PunctuationType.Comma, row.Comma_Delay);
            // Each column goes to the slot of its own enum member, so the call order does not
            // matter; the Period_Delay column fills the FullStop slot.
            SetDelay(PunctuationType.FullStop, row.Period_Delay);
            SetDelay(PunctuationType.Exclamation, row.Exclamation_Delay);
            SetDelay(PunctuationType.Question, row.Question_Delay);
            SetDelay(PunctuationType.Ellipses, row.Ellipses_Delay);
        }
    }
}
