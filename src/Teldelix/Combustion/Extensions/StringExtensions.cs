using System;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for Microsoft<see cref="string"></see> object.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Returns a new <see cref="string" /> containing the same characters as the <paramref name="source" />,
        /// but having its first character uppercased.
        /// </summary>
        /// <param name="source">
        /// The source <see cref="string"/> argument from which the 
        /// semantically uppercased <see cref="string"/> result
        /// is created.
        /// </param>
        /// <returns>
        /// The uppercased form of the provided source <see cref="string"/>.
        /// </returns>
        public static string UppercaseFirst(this string source)
        {
            // A null input gives an empty string rather than null.
            if (string.IsNullOrEmpty(source))
                return string.Empty;

            var chars = source.ToCharArray();
            // Uses the current culture's casing, and changes only the first UTF-16 unit.
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }
    }
}
