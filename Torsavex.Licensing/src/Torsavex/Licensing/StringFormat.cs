/*
 * Choices for rendering a string, either as Base32 or as ASCII.
 */
namespace Torsavex.Licensing
{
    public enum StringFormat
    {
        Base32,
        Ascii
    }
}
