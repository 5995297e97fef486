/*
 * Lists the text encodings an identifier can be written in.
 */
namespace Torsavex.Licensing
{
    public enum IdFormat
    {
        Hex,
        Decimal,
        Base32
    }
}
