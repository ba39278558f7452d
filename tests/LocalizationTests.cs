/*
 * Checks that localized texts and the title screen follow the language taken from the system's UI
 * culture. The test sets the culture to French and boots the game, then builds Localizable texts
 * and a TitleLocalization with one child per language. It checks the translations, the fallback
 * for an unknown ID and that only the French title shows, then switches to Italian. The finally
 * block restores the culture and English so that later tests start from them.
 */
using System.Globalization;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class LocalizationTests : EngineTest
    {
        private static TextMeshProUGUI LocalizedText(string id)
        {
            GameObject go = new GameObject("Text " + id);
            // The object stays inactive until the ID, text and type are set, so the Localizable
            // has them when it is enabled.
            go.SetActive(false);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            Localizable localizable = go.AddComponent<Localizable>();
            Set(localizable, "m_ID", id);
            Set(localizable, "m_text", text);
            Set(localizable, "m_type", LocalizationType.Menu);
            go.SetActive(true);
            return text;
        }

        [Fact]
        public void TextsAndTitleFollowTheChosenLanguageAndFallBackToEnglish()
        {
            CultureInfo system = CultureInfo.CurrentUICulture;
            try
            {
                // The boot picks the language from the system's: here French.
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                GameRig.Game();

                TextMeshProUGUI next = LocalizedText("TID_UI_TERROR_MAIL_OPEN_NEXT");
                TextMeshProUGUI region = LocalizedText("TID_NAME_HAVENHOLME");
                TextMeshProUGUI unknown = LocalizedText("TID_NOT_IN_THE_SHEET");

                GameObject[] titles = new GameObject[7];
                // The order of these field names gives the order of the bools in the title assert.
                // Index 1 is m_fr.
                string[] fields = { "m_en", "m_fr", "m_ger", "m_it", "m_sp", "m_laAm", "m_por" };
                TitleLocalization title = Make<TitleLocalization>("Title", false);
                for (int i = 0; i < titles.Length; i++)
                {
                    titles[i] = new GameObject(fields[i]);
                    titles[i].transform.SetParent(title.transform, false);
                    Set(title, fields[i], titles[i]);
                }
                title.gameObject.SetActive(true);
                Run(1);

                Assert.Equal("Suivant", next.text);
                Assert.Equal("Havenholme", region.text);
                // An ID missing from the sheet is shown as the ID itself.
                Assert.Equal("TID_NOT_IN_THE_SHEET", unknown.text);
                // Only the French title object is active.
                Assert.Equal(new[] { false, true, false, false, false, false, false }, System.Array.ConvertAll(titles, t => t.activeSelf));

                Localization.SetLanguage(SupportedLocale.Italian);
                Assert.Equal("Successivo", Localization.Localize(LocalizationType.Menu, "TID_UI_TERROR_MAIL_OPEN_NEXT"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = system;
                Localization.SetLanguage(SupportedLocale.English);
            }
        }
    }
}
