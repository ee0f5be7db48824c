/*
 * String helpers: a null-or-empty test and changing the case of the first character only.
 */
using Newtonsoft.Json.Serialization;

namespace DalbeDex.Core.Utils
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static string ToLowerCamelCase(this string str)
        {
            if (IsNullOrEmpty(str))
                return str;

            // Only the first character changes, using invariant culture. For example, "FooBar"
            // becomes "fooBar"; null and "" come back unchanged.
            return $"{char.ToLowerInvariant(str[0])}{str.Substring(1)}";
        }

        public static string ToUpperCamelCase(this string str)
        {
            if (IsNullOrEmpty(str))
                return str;

            // Mirror of ToLowerCamelCase; for example, "fooBar" becomes "FooBar".
            return $"{char.ToUpperInvariant(str[0])}{str.Substring(1)}";
        }
    }
}
