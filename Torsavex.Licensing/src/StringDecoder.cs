// STAND-IN: the library hides its strings behind StringDecoder.DecodeString(text, number). This stand-in
// decodes nothing: it ignores the text and gives a placeholder made from the number alone, the same for
// each call, so that code using a hidden string as data (LicenseKeyCodec's alphabet) still runs.

internal static class StringDecoder
{
    public static string DecodeString(string text, int number)
    {
        return "#" + number;
    }
}
