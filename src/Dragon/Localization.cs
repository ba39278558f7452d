/*
 * Static pass-throughs to TextUtils for initializing the language, switching it and translating a
 * text ID of a given localization type.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class Localization : MonoBehaviour
	{
		public static void InitializeLocalization()
		{
			TextUtils.InitLanguage();
		}

		public static void SetLanguage(SupportedLocale language)
		{
			TextUtils.SetLanguage(language);
		}

		public static string Localize(LocalizationType localizationType, string textID)
		{
			return TextUtils.Translate(textID, localizationType);
		}
	}
}
