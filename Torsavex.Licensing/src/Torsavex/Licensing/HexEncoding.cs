using System;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Encoding a byte array to case-insensitive hexadecimal format.
	/// </summary>
	public sealed class HexEncoding : IEncoding
	{
        /// <summary>
        /// Try to decode a string into its byte array representation.
        /// </summary>
        /// <param name="encoded">
        /// Encoded string.
        /// </param>
        /// <param name="buffer">
        /// Output buffer.
        /// </param>
        /// <returns>
        /// True if successfully decoded.
        /// </returns>
        public static bool TryDecode(string encoded, out byte[] buffer)
	    {
            try
            {
                var encoding = new HexEncoding();
                buffer = encoding.Decode(encoded);
                return true;
            }
            catch (Exception)
            {
                buffer = null;
                return false;
            }
        }

		/// <summary>
		/// Convert a string to a byte array.
		/// </summary>
		/// <param name="encoded">
		/// Encoded string.
		/// </param>
		/// <returns>
		/// Decoded byte array.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// The encoded value is not valid, or does not represent a
		/// binary value.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The encoded value is null.
		/// </exception>
		public byte[] Decode(string encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException("encoded");
			}
			int bufLen = (encoded.Length + 1) / 2;
			byte[] buf = new byte[bufLen];
			if (encoded.Length % 2 != 0)
			{
				encoded = encoded.PadLeft(bufLen * 2, '0');
			}
			for (int i = 0, j = 0; j < encoded.Length; i++, j += 2)
			{
				int n0 = ConvertCharacter(encoded[j + 0]);
				int n1 = ConvertCharacter(encoded[j + 1]);
				buf[i] = (byte)((n0 << 4) | n1);
			}
			return buf;
		}

		/// <summary>
		/// Convert a byte array to its encoded string value.
		/// </summary>
		/// <param name="buffer">
		/// A byte array to encode.
		/// </param>
		/// <returns>
		/// Encoded form of the byte array.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The buffer is null.
		/// </exception>
		public string Encode(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			var outp = new System.Text.StringBuilder(buffer.Length * 2);
			for (int bufPos = 0; bufPos < buffer.Length; bufPos++)
			{
				byte c = buffer[bufPos];
				outp.Append(ConvertValue((byte)(c >> 4)));
				outp.Append(ConvertValue((byte)(c & 15)));
			}
			return outp.ToString();
		}
		
		/// <summary>
		/// Convert a hexadecimal character in its integer representation.
		/// </summary>
		/// <param name="c">
		/// Character to convert.
		/// </param>
		/// <returns>
		/// Integer from 0 to 15.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// The character is not a valid hexadecimal character.
		/// </exception>
		private static int ConvertCharacter(char c)
		{
		    unchecked
		    {
		        if (c >= 'A' && c <= 'F')
		            return c - ((int) 'A' - 10);
		        if (c >= '0' && c <= '9')
		            return c - (int) '0';
		        if (c >= 'a' && c <= 'f')
		            return c - ((int) 'a' - 10);
		    }
		    throw new ArgumentException();
		}

		/// <summary>
		/// Convert a byte into its hexadecimal representation.
		/// </summary>
		/// <param name="val">
		/// Single byte (range 0..15).
		/// </param>
		/// <returns>
		/// Hexadecimal character for the value.
		/// </returns>
		private static char ConvertValue(byte val)
		{
                if (val < 10)
                    return (char)(val + ((int)'0'));
                return (char)(val + ((int)'A' - 10));
        }

        /// <summary>
        /// Determines if the value is a valid hexadecimal character.
        /// </summary>
        /// <param name="value">
        /// Character to test
        /// </param>
        /// <returns>
        /// True if the value is a valid hexadecimal character.
        /// </returns>
        public bool IsValidChar(char value)
        {
            unchecked
            {
                if (value >= 'A' && value <= 'F')
                    return true;
                if (value >= '0' && value <= '9')
                    return true;
                if (value >= 'a' && value <= 'f')
                    return true;
            }
            return false;
        }
    }
}
