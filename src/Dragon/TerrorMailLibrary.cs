/*
 * Stores terror mails in a ScriptableObject: each mail records a text ID, a style, a sender and a
 * scroll fill value, and the library resolves style and sender to their sprite sets by searching
 * separate arrays. Mails are addressed by index, valid from 0 to NumTerrorMails minus one.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Sprite set for one scroll look; GetMailStyleData returns the first entry whose Style
    /// matches.
    /// </summary>
    [System.Serializable]
    public class TerrorMailStyleData
    {
        public TerrorMailData.TerrorMailStyle Style;
        public Sprite ScrollClosed;
        public Sprite ScrollOpening;
        public Sprite ScrollFullyOpen;
        public Sprite TopFold;
        public Sprite BottomFold;
    }
    
    [System.Serializable]
    public class TerrorMailSenderData
    {
        /// <summary>
        /// Defaults to the same sender as TerrorMailData.Sender.
        /// </summary>
        public TerrorMailData.TerrorMailSender Sender = TerrorMailData.TerrorMailSender.ScribblerAdultPatch;
        public Sprite SmallPortrait;
        public Sprite LargePortrait;
        public Sprite LargeLeftPortrait;
        public Sprite LargeRightPortrait;
        public string VoxGreeting;
    }

    [System.Serializable]
    public class TerrorMailData
    {
        public enum TerrorMailSender
        {
            Astrid,
            Eir,
            Eret,
            Fishlegs,
            Gobber,
            Grimmel,
            Hiccup,
            RuffnutAndTuffnut,
            ScribblerAdultPatch,
            ScribblerBabyPatch,
            Snotlout,
            Valka
        }

        public enum TerrorMailStyle
        {
            Regular,
            RegularBurnt,
            Grimmel
        }

        /// <summary>
        /// Key looked up with Translate in the TerrorMails table.
        /// </summary>
        public string TextID;
        public TerrorMailStyle Style;
        public TerrorMailSender Sender = TerrorMailSender.ScribblerAdultPatch;
        /// <summary>
        /// Returned unchanged by GetMailScrollFillPercent.
        /// </summary>
        public float ScrollFillPercent = 1.0f;
    }
    
    [CreateAssetMenu(menuName = "Dragon/Terror Mail/Item Library")]
    public class TerrorMailLibrary : ScriptableObject
    {
        /// <summary>
        /// Indexed directly by mailIndex in every getter.
        /// </summary>
        [SerializeField] 
        private TerrorMailData[] m_mailData;
        [SerializeField]
        private TerrorMailStyleData[] m_mailStyles;
        [SerializeField]
        private TerrorMailSenderData[] m_mailSenders;
        
        
        // -------------------------------------------------------------------
        // [GETTERS_SETTERS]
        // -------------------------------------------------------------------

        public int NumTerrorMails { get { return m_mailData == null ? 0 : m_mailData.Length; } }

        public string GetMailText(int mailIndex)
        {
            string text = m_mailData[mailIndex].TextID.Translate(LocalizationType.TerrorMails);
            // Turns the two-character sequence backslash-n in the translated text into a real line
            // break.
            return text.Replace("\\n", "\n");
        }

        public float GetMailScrollFillPercent(int mailIndex)
        {
            return m_mailData[mailIndex].ScrollFillPercent;
        }

        public TerrorMailStyleData GetMailStyleData(int mailIndex)
        {
            // Stays null when no style entry matches; with duplicate styles the first one wins.
            TerrorMailStyleData data = null;
            TerrorMailData.TerrorMailStyle style = m_mailData[mailIndex].Style;

            for (int i = 0; i < m_mailStyles.Length; i++)
            { 
                if (m_mailStyles[i].Style == style)
                {
                    data = m_mailStyles[i];
                    break;
                }
            }
            
            return data;
        }
        
        public TerrorMailSenderData GetMailSenderData(int mailIndex)
        {
            // Same first-match search as GetMailStyleData; null when no sender entry matches.
            TerrorMailSenderData data = null;
            TerrorMailData.TerrorMailSender sender = m_mailData[mailIndex].Sender;

            for (int i = 0; i < m_mailSenders.Length; i++)
            { 
                if (m_mailSenders[i].Sender == sender)
                {
                    data = m_mailSenders[i];
                    break;
                }
            }
            
            return data;        
        }
    }
}
