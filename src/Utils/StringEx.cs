/*
 * String extensions for UTF-8 base64 encoding and for Cyrillic to Latin transliteration, which
 * uses an alphabet-indexed table plus a small map of extra letters.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Utils
{
    internal static class StringEx
    {
        public static string ToBase64String(this string value)
        {
            // E.g. 'hi' gives 'aGk='.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Latin letters for the Russian, Ukrainian and Belarusian ones, keeping capitals, e.g.
        /// "Щука" gives "Shchuka"; other characters stay as they are.
        /// </summary>
        public static string GetTranslit(this string value)
        {
            var result = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                // Letters are looked up in lower case; 'ё' lies outside а…я and so comes from the
                // map.
                var lower = char.ToLowerInvariant(c);
                string latin = lower >= 'а' && lower <= 'я' ? CyrillicLatin[lower - 'а']
                    : OtherCyrillicLatin.TryGetValue(lower, out var other) ? other : null;
                // Characters found in neither table pass through unchanged. A capital gets its
                // first Latin letter upper-cased, e.g. 'Ж' gives 'Zh', and letters mapped to an
                // empty string are dropped.
                if (latin == null)
                    result.Append(c);
                else if (c != lower && latin.Length > 0)
                    result.Append(char.ToUpperInvariant(latin[0])).Append(latin, 1, latin.Length - 1);
                else
                    result.Append(latin);
            }
            return result.ToString();
        }

        /// <summary>
        /// Latin for а…я in alphabet order.
        /// </summary>
        private static readonly string[] CyrillicLatin =
        {
            "a", "b", "v", "g", "d", "e", "zh", "z", "i", "y", "k", "l", "m", "n", "o", "p", "r", "s", "t", "u",
            "f", "kh", "ts", "ch", "sh", "shch", "", "y", "", "e", "yu", "ya"
        };

        private static readonly Dictionary<char, string> OtherCyrillicLatin = new Dictionary<char, string>
        {
            { 'ё', "yo" }, { 'є', "ye" }, { 'і', "i" }, { 'ї', "yi" }, { 'ґ', "g" }, { 'ў', "u" }
        };
    }
}
