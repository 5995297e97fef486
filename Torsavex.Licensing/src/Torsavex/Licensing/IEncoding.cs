/*
 * Converts between byte arrays and strings, and checks single characters against the encoding.
 */
namespace Torsavex.Licensing {
	public interface IEncoding {
    string Encode(byte[] buffer);
    byte[] Decode(string encoded);
		bool IsValidChar(char value);
	}
}
