/*
 * Gives the lowercase ParamLanguage name for a system language, treating Ukrainian as Russian.
 */
using UnityEngine;

namespace Utils
{
    internal static class ParamLangEx
    {
        public static string ToLangString(this SystemLanguage lang)
        {
            if (lang == SystemLanguage.Ukrainian) lang = SystemLanguage.Russian;
            // The cast keeps SystemLanguage's number, so the name is that of the ParamLanguage
            // member with the same value.
            var paramLang = (ParamLanguage) lang;
            return paramLang.ToString().ToLower();
        }
    }
}
