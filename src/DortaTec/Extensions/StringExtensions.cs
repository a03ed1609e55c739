/*
 * String helpers: a substring test that reports false for null or empty input, and a
 * case-insensitive regex replace that returns the source unchanged when the pattern is empty or
 * the replacement is null.
 */
using System;
using System.Text.RegularExpressions;

namespace DortaTec.Extensions
{
    public static class StringExtensions
    {
        public static bool ContainsForAll(this string source, string toCheck, StringComparison comp = StringComparison.Ordinal)
        {
            if (string.IsNullOrEmpty(toCheck) || string.IsNullOrEmpty(source))
            {
                return false;
            }

            return source.IndexOf(toCheck, comp) >= 0;
        }

        public static string ReplaceWithRegEx(this string source, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(oldValue) || newValue == null)
            {
                return source;
            }

            // oldValue is treated as a regex pattern, not literal text, so characters such as '.'
            // or '(' keep their regex meaning.
            return Regex.Replace(source, oldValue, newValue, RegexOptions.IgnoreCase);
        }
    }
}
