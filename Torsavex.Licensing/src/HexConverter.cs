/*
 * Converts bytes to uppercase hexadecimal text, two characters per byte, by using each byte's high
 * and low four bits as indexes into a sixteen-character lookup table.
 */
using System.Linq;

internal static class HexConverter
{
	private static readonly char[] HexLookupChars = "0123456789ABCDEF".ToArray();


	internal static string ToHexString(byte[] bytes)
	{
		return ToHexString(bytes, 0, (uint)bytes.Length);
	}


	internal static string ToHexString(byte[] bytes, uint startIndex, uint count)
	{
		string result = null;
		if (bytes != null)
		{
			var retVal = new char[(count - startIndex) * 2];
			uint j = 0;
			for (uint i = startIndex; i < count; i++)
			{
				// The high nibble is written before the low one, so the byte 0xA7 becomes "A7".
				uint value = (uint)(bytes[i] & 0xFF) >> 4;
				retVal[j++] = HexLookupChars[value];
				value = (uint)bytes[i] & 0x0F;
				retVal[j++] = HexLookupChars[value];
			}
			result = new string(retVal);
		}
		return result;
	}
}
