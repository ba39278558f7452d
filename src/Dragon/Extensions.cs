/*
 * Generic helpers that compare a value with its type's default, plus a string shortcut that passes
 * a text id to Localization.Localize with a category, Generic by default.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public static class Extensions
    {
        public static T Default<T>(this T value)
        {
            return default(T);
        }

        public static bool IsDefault<T>(this T value)
        {
            // A null value counts as default, and so do values equal to default(T), such as 0 for
            // int or false for bool.
            return value == null || value.Equals(value.Default());
        }

        public static string Localize(this string textID, LocalizationType localisationType = LocalizationType.Generic)
        {
            return Localization.Localize(localisationType, textID);
        }
    }
}
