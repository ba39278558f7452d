/*
 * Holds one dialogue line copied from a DialogueRow into Unity-serializable fields and exposes
 * them read-only. FromRow is the only method that writes the fields. It copies each column, resets
 * the delay to zero and maps the Location text to a PortraitLocation. Text builds the string shown
 * on screen: the pre-event tags, then the localized text with each literal "\n" turned into a real
 * newline, then the post-event tags and a closing "<ACCEPT>" tag. The option links decide the
 * flow: exactly one link is a redirect and several links are a branch. DialogueLink is a separate
 * pair of IDs that has getters only.
 */
using System;
using System.Collections.Generic;

using Google2u;

using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Neither ID has a setter or a constructor in this code, so both values come only from
    /// serialized data.
    /// </summary>
    [Serializable]
    public class DialogueLink
    {
        #region Serialized Fields

        [SerializeField]
        private int m_linkFromSubID;

        [SerializeField]
        private int m_linkToSubID;

        #endregion Serialized Fields

        #region Public Properties

        public int LinkFrom 
        {
            get { return m_linkFromSubID; }
        }

        public int LinkTo
        {
            get { return m_linkToSubID; }
        }

        #endregion Public Properties
    }

    [Serializable]
    public class DialogueNode
    {
        #region Serialized Fields

        [SerializeField]
        private int m_subDialogID;

        [SerializeField]
        private string m_participant;

        [SerializeField]
        private bool m_visual;

        [SerializeField]
        private int m_duration;

        [SerializeField]
        private string m_preEvents;

        [SerializeField]
        private string m_postEvents;

        [SerializeField]
        private string m_textID;

        /// <summary>
        /// FromRow always sets this to zero, so a non-zero delay can only come from serialized
        /// data.
        /// </summary>
        [SerializeField]
        private float m_delay;

        /// <summary>
        /// May be null. Redirect and Branch both treat null the same as an empty list.
        /// </summary>
        [SerializeField]
        private List<int> m_optionLinks;

        [SerializeField]
        private string m_emotionID;

        [SerializeField]
        private int m_cameraID;

        [SerializeField]
        private int m_cameraTransitionDuration;

        [SerializeField]
        private PortraitLocation m_portraitLocation;

        [SerializeField]
        private string m_companionEmotionID;

        /// <summary>
        /// Only values above zero count as a fallback. Zero or a negative value means there is
        /// none.
        /// </summary>
        [SerializeField]
        private int m_yieldFallback;

        [SerializeField]
        private int m_transitionID;

        #endregion Serialized Fields

        #region Public Properties

        public string Participant
        {
            get { return m_participant; }
        }

        public bool Visual
        {
            get { return m_visual; }
        }

        public int Duration
        {
            get { return m_duration; }
        }

        public string TextID
        {
            get { return m_textID; }
        }

        public string Text
        {
            // Each literal backslash-n pair in the localized text becomes a newline. For example,
            // "Hi\nthere" written with a literal backslash becomes two lines. The event strings go
            // in unchanged, so any tags they hold sit before and after the text, followed by the
            // fixed "<ACCEPT>" tag.
            get { return m_preEvents + m_textID.Localize(LocalizationType.Dialogue).Replace("\\n", "\n") + m_postEvents + "<ACCEPT>"; }
        }

        public string PreEvents
        {
            get { return m_preEvents; }
        }

        public string PostEvents
        {
            get { return m_postEvents; }
        }

        public float Delay
        {
            get { return m_delay; }
        }

        public int SubDialogueID
        {
            get { return m_subDialogID; }
        }

        public string Emotion
        {
            get { return m_emotionID; }
        }

        public string CompanionEmotion
        {
            get { return m_companionEmotionID; }
        }

        #endregion Public Properties

        #region Link Properties

        public List<int> OptionLinks
        {
            get { return m_optionLinks; }
        }

        /// <summary>
        /// Null gives false, an empty list gives false, and exactly one link gives true. Branch
        /// covers two or more links, so the two flags are never true together.
        /// </summary>
        public bool Redirect
        {
            get { return ((m_optionLinks != null) && (m_optionLinks.Count == 1)); }
        }

        public bool Branch
        {
            get { return ((m_optionLinks != null) && (m_optionLinks.Count > 1)); }
        }

        #endregion Link Properties

        #region Camera Properties

        public int CameraID
        {
            get { return m_cameraID; }
        }

        public int CameraTransitionDuration
        {
            get { return m_cameraTransitionDuration; }
        }

        #endregion Camera Properties

        public PortraitLocation PortraitLocation
        {
            get { return m_portraitLocation; }
        }

        /// <summary>
        /// A value of 1 or more counts as a fallback, so 0 and negative values count as none.
        /// </summary>
        public bool HasYieldFallback
        {
            get { return (m_yieldFallback > 0); }
        }

        public int YieldFallback
        {
            get { return m_yieldFallback; }
        }

        public int TransitionID
        {
            get { return m_transitionID; }
        }

        #region Public Methods

        /// <summary>
        /// Overwrites every field. The list field ends up referring to the same List object as the
        /// row, so later changes to the row's list also show through OptionLinks.
        /// </summary>
        public void FromRow(DialogueRow row)
        {
            m_subDialogID = row.Sub_ID;
            m_participant = row.Participant_ID;
            m_visual = row.Visual;
            m_duration = row.Duration;
            m_preEvents = row.Pre_Events;
            m_postEvents = row.Post_Events;
            m_textID = row.TID;
            // The delay is always reset here and not read from the row.
            m_delay = 0.0f;
            m_emotionID = row.Emotion;
            m_companionEmotionID = row.Companion_Emotion;
            m_optionLinks = row.Option_Links;
            m_cameraID = row.Camera_ID;
            m_cameraTransitionDuration = row.Camera_Transition;
            m_yieldFallback = row.Yield_Fallback;
            m_transitionID = row.Transition_ID;
            // The match is exact and case-sensitive. "left", an empty string or null all fall
            // through to Default, because a C# string switch sends null to the default case.
            switch(row.Location)
            {
                case "LEFT":
                    m_portraitLocation = global::Sellaren.Dragon.PortraitLocation.Left;
                    break;
                case "RIGHT":
                    m_portraitLocation = global::Sellaren.Dragon.PortraitLocation.Right;
                    break;
                case "DEFAULT":
                default:
                    m_portraitLocation = global::Sellaren.Dragon.PortraitLocation.Default;
                    break;
            }
        }
        #endregion Public Methods
    }
}
