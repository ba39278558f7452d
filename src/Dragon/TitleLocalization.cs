/*
 * Shows the title object that matches the current language locale and hides the others. Start
 * first deactivates all seven objects and then activates the match, using the English object for
 * any other locale.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TitleLocalization : MonoBehaviour
    {
        [SerializeField] GameObject m_en = null;
        [SerializeField] GameObject m_fr = null;
        [SerializeField] GameObject m_ger = null;
        [SerializeField] GameObject m_it = null;
        [SerializeField] GameObject m_sp = null;
        [SerializeField] GameObject m_laAm = null;
        [SerializeField] GameObject m_por = null;


        void Start()
        {
            DisableAll();
            switch (TextUtils.CurrentLanguageLocale)
            {
                case SupportedLocale.English: m_en.SetActive(true); break;
                case SupportedLocale.French: m_fr.SetActive(true); break;
                case SupportedLocale.Italian: m_it.SetActive(true); break;
                case SupportedLocale.German: m_ger.SetActive(true); break;
                case SupportedLocale.Spanish: m_sp.SetActive(true); break;
                case SupportedLocale.SpanishLatinAmerican: m_laAm.SetActive(true); break;
                case SupportedLocale.Portuguese: m_por.SetActive(true); break;
                // Locales without their own object fall back to English, so m_en has to be
                // assigned.
                default: m_en.SetActive(true); break;
            }
        }

        void DisableAll()
        {
            // Each object is deactivated without a null check, so all seven fields have to be
            // assigned.
            m_en.SetActive(false);
            m_fr.SetActive(false);
            m_it.SetActive(false);
            m_ger.SetActive(false);
            m_sp.SetActive(false);
            m_laAm.SetActive(false);
            m_por.SetActive(false);
        }
    }
}
