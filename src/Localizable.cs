/*
 * Puts translated text into a TextMeshPro label from a localization ID and table type. When the
 * current language code is "zh" or "ko", the label switches to a separate font size. The label's
 * original size is captured once, on first enable or first translation, and restored for other
 * languages. Start translates automatically unless m_translateAutomatically is off. The overloads
 * pass numbers, strings or arrays through to TextUtils.Translate.
 */
using UnityEngine;
using TMPro;

namespace Sellaren {
    public class Localizable : MonoBehaviour {

        [SerializeField]
        private string m_ID;
        [SerializeField]
        private TextMeshProUGUI m_text;
        [SerializeField]
        private LocalizationType m_type;
        [SerializeField]
        private bool m_translateAutomatically = true;
        [Tooltip("Special size when using Asian fonts, leave to -1 to strive for equality with non-Asian fonts.")]
        [SerializeField]
        private int m_asianFontSize = -1;

        private float m_normalSize = -1;
        private float m_normalMaxSize;

        private bool m_isInitialised;

        void OnEnable()
        {
            // Captures the size set in the inspector before any translation changes it.
            if (!m_isInitialised) Initialise();
        }

        private void Initialise()
        {
            m_normalSize = m_text.fontSize;
            m_isInitialised = true;
        }

        // Use this for initialization
        void Start()
        {
            Translate();
        }

        public void Translate()
        {
            // Only this parameterless form honours m_translateAutomatically; every overload writes
            // the label unconditionally.
            if (m_translateAutomatically)
            {
                m_text.text = TextUtils.Translate(m_ID, m_type);
                UpdateFontSize();
            }
        }

        public void Translate(int n)
        {
            m_text.text = TextUtils.Translate(m_ID, m_type, n);
            UpdateFontSize();
        }

        /// <summary>
        /// Here s replaces m_ID as the lookup key, whereas the string[] overload keeps m_ID and
        /// passes the array as arguments.
        /// </summary>
        public void Translate(string s)
        {
            m_text.text = TextUtils.Translate(s, m_type);
            UpdateFontSize();
        }

        public void Translate(string[] s)
        {
            m_text.text = TextUtils.Translate(m_ID, m_type, s);
            UpdateFontSize();
        }

        public void Translate(string s, int n)
        {
            m_text.text = TextUtils.Translate(s, m_type, n);
            UpdateFontSize();
        }
        
        public void Translate(string s, int[] n)
        {
            m_text.text = TextUtils.Translate(s, m_type, n);
            UpdateFontSize();
        }

        public void SetID(string id)
        {
            // The raw ID is written first, so it stays visible when automatic translation is off.
            m_ID = id;
            m_text.text = id;
            Translate();
        }

        void UpdateFontSize()
        {
            if (!m_isInitialised) Initialise();
            m_text.fontSize = m_asianFontSize;

            // With m_asianFontSize at 30 and language "ko", the label is set to 30 and the method
            // returns; any other language, or a size of -1, falls through to the stored size.
            if (m_asianFontSize != -1)
            {
                if(TextUtils.CurrentLanguage.CompareTo("zh") == 0 || TextUtils.CurrentLanguage.CompareTo("ko") == 0)
                {
                    if (m_normalSize == -1)
                        m_normalSize = m_text.fontSize;

                    m_text.fontSize = m_asianFontSize;
                    return;
                }
            }

            // The stored size is truncated to an int, so 24.5 is restored as 24.
            if(m_normalSize != -1)
                m_text.fontSize = (int)m_normalSize;
        }
    }
}
