namespace EvroLio.Weather.Helper
{
    /// <summary>
    /// String helpers for the weather lookups.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text without the given part, trimmed: "Township of Elk" gives "Elk".
        /// </summary>
        public static string RemoveSubstring(this string text, string part)
        {
            return text.Replace(part, string.Empty).Trim();
        }
    }
}
