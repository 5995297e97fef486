namespace vortex.compiler.Helper
{
    /// <summary>
    /// Small text helpers the nodes use.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// The text without the double quotes around it or in it.
        /// </summary>
        public static string StripDoubleQuotes(this string text) => text?.Replace("\"", string.Empty);

        /// <summary>
        /// The value as text; null stays null.
        /// </summary>
        public static string ToStr(this object value) => value?.ToString();
    }
}
