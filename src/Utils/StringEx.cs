using System;
using System.Text;

namespace Utils
{
    internal static class StringEx
    {
        public static string ToBase64String(this string value)
        {
            // Encodes the string's UTF-8 bytes; a null value throws.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }
}
