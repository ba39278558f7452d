using System.Globalization;
using System.Text;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Looks text ids up in the translation table for the current language. An id with no row is
	/// returned unchanged, and an empty cell falls back to the English text.
	/// </summary>
	public static class TextUtils
	{
		private static readonly string[] s_languageCodes = { "en", "fr", "it", "de", "es", "es-419", "pt" };

		private static SupportedLocale s_currentLocale = SupportedLocale.English;

		public static SupportedLocale CurrentLanguageLocale
		{
			get { return s_currentLocale; }
		}

		/// <summary>
		/// Language code of the current locale, for example "en" or "fr".
		/// </summary>
		public static string CurrentLanguage
		{
			get { return s_languageCodes[(int)s_currentLocale]; }
		}

		/// <summary>
		/// Picks the locale from the system language; languages without a translation use English.
		/// </summary>
		public static void InitLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			SupportedLocale locale = SupportedLocale.English;

			switch (culture.TwoLetterISOLanguageName)
			{
				case "fr": locale = SupportedLocale.French; break;
				case "it": locale = SupportedLocale.Italian; break;
				case "de": locale = SupportedLocale.German; break;
				case "pt": locale = SupportedLocale.Portuguese; break;
				case "es":
					// Spain keeps Castilian; every other Spanish region reads the Latin American text.
					locale = culture.Name == "es-ES" ? SupportedLocale.Spanish : SupportedLocale.SpanishLatinAmerican;
					break;
			}

			SetLanguage(locale);
		}

		public static void SetLanguage(SupportedLocale language)
		{
			s_currentLocale = language;
		}

		public static string Translate(this string textID, LocalizationType localizationType = LocalizationType.Generic)
		{
			if (string.IsNullOrEmpty(textID))
			{
				return string.Empty;
			}

			Google2u.TranslationsRow row = Google2u.Translations.Instance.GetRow(textID);
			if (row == null)
			{
				return textID;
			}

			string text = row.GetText((int)s_currentLocale);
			if (string.IsNullOrEmpty(text))
			{
				text = row.GetText((int)SupportedLocale.English);
			}

			return text;
		}

		public static string Translate(string textID, LocalizationType localizationType, int n)
		{
			return string.Format(Translate(textID, localizationType), n);
		}

		public static string Translate(string textID, LocalizationType localizationType, int[] n)
		{
			object[] values = new object[n.Length];
			for (int i = 0; i < n.Length; i++)
			{
				values[i] = n[i];
			}

			return string.Format(Translate(textID, localizationType), values);
		}

		public static string Translate(string textID, LocalizationType localizationType, string[] s)
		{
			return string.Format(Translate(textID, localizationType), (object[])s);
		}

		/// <summary>
		/// Translates, then replaces every &lt;ACTION&gt; tag that names an input action with the
		/// sprite of the button bound to it on the current device. Other tags are kept.
		/// </summary>
		public static string TranslateWithSprites(this string textID, LocalizationType localizationType = LocalizationType.Generic)
		{
			string text = Translate(textID, localizationType);
			SellarenInputManager inputManager = GlobalAccessor.InputManager;

			if (inputManager == null || text.IndexOf('<') < 0)
			{
				return text;
			}

			StringBuilder result = new StringBuilder(text.Length);
			int index = 0;

			while (index < text.Length)
			{
				int open = text.IndexOf('<', index);
				int close = open >= 0 ? text.IndexOf('>', open + 1) : -1;

				if (open < 0 || close < 0)
				{
					result.Append(text, index, text.Length - index);
					break;
				}

				result.Append(text, index, open - index);

				string tag = text.Substring(open + 1, close - open - 1);
				int actionID = inputManager.GetActionIDFromTag(tag);
				result.Append(actionID >= 0 ? inputManager.GetButtonSpriteFromAction(actionID) : text.Substring(open, close - open + 1));

				index = close + 1;
			}

			return result.ToString();
		}

		/// <summary>
		/// Sprites with text in them are stored per language under Resources/Localization/code/.
		/// </summary>
		public static Sprite TranslateImage(string imageID)
		{
			Sprite sprite = Resources.Load<Sprite>("Localization/" + CurrentLanguage + "/" + imageID);

			if (sprite == null && s_currentLocale != SupportedLocale.English)
			{
				sprite = Resources.Load<Sprite>("Localization/" + s_languageCodes[(int)SupportedLocale.English] + "/" + imageID);
			}

			return sprite;
		}
	}
}
