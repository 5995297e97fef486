using System;
using System.Text;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Base32 encoding with the A-Z, 2-7 alphabet, filling each character from the least significant bits first.
    /// Decoding also accepts lower case letters.
    /// </summary>
    public sealed class Base32Encoding : IEncoding
    {
        /// <summary>
        /// Check if string is a valid Base32 encoded string
        /// </summary>
        /// <param name="encoded">String to check</param>
        /// <returns>True if string is valid encoded string</returns>
        public static bool CanDecode(string encoded)
        {
            if (encoded == null)
                throw new ArgumentNullException(nameof(encoded));

            foreach (var c in encoded)
            {
                if (!IsValidBase32Char(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Encode elements
        /// </summary>
        /// <param name="bytes">Bytes to encode</param>
        /// <returns>Encoded string</returns>
        public string Encode(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            var encoded = new StringBuilder();

            int bits = 5;
            byte b;
            for (int i = 0; i < bytes.Length;)
            {
                if (bits > 8)
                {
                    b = (byte)(bytes[i++] >> (bits - 5));
                    if (i != bytes.Length)
                        b = (byte)(((byte)(bytes[i] << (16 - bits)) >> 3) | b);
                    bits -= 3;
                    encoded.Append(ToBase32Char(b));
                }
                else if (bits == 8)
                {
                    b = (byte)(bytes[i++] >> 3);
                    bits = 5;
                    encoded.Append(ToBase32Char(b));
                }
                else
                {
                    b = (byte)((byte)(bytes[i] << (8 - bits)) >> 3);
                    bits += 5;
                    encoded.Append(ToBase32Char(b));
                }
            }

            return encoded.ToString();
        }

        /// <summary>
        /// Decode string to bytes
        /// </summary>
        /// <param name="encoded">String to decode</param>
        /// <returns>Decoded bytes</returns>
        public byte[] Decode(string encoded)
        {
            if (encoded == null)
                throw new ArgumentNullException(nameof(encoded));

            var bytes = new byte[(encoded.Length * 5) / 8];
            if (encoded.Length >= 3)
            {
                int value = FromBase32Char(encoded[0]) | (FromBase32Char(encoded[1]) << 5);
                int bits = 10;
                int index = 2;
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = (byte)value;
                    value >>= 8;
                    bits -= 8;
                    while (bits < 8 && index < encoded.Length)
                    {
                        value |= FromBase32Char(encoded[index++]) << bits;
                        bits += 5;
                    }
                }
            }
            else if (encoded.Length == 2)
            {
                bytes[0] = (byte)(FromBase32Char(encoded[0]) | (FromBase32Char(encoded[1]) << 5));
            }
            else if (encoded.Length == 1)
            {
                bytes[0] = (byte)(FromBase32Char(encoded[0]));
            }

            return bytes;
        }

        /// <summary>
        /// Check if character is valid
        /// </summary>
        /// <param name="ch">Character to Verify</param>
        /// <returns>True if valid</returns>
        public bool IsValidChar(char ch)
        {
            return IsValidBase32Char(ch);
        }

        /// <summary>
        /// Get the 5 bit value of a Base32 character
        /// </summary>
        /// <param name="ch">Character to convert</param>
        /// <returns>Value between 0 and 31</returns>
        private static int FromBase32Char(char ch)
        {
            if (ch >= 'A' && ch <= 'Z')
                return ch - 'A';
            if (ch >= '2' && ch <= '7')
                return ch - 24;
            if (ch >= 'a' && ch <= 'z')
                return ch - 'a';

            throw new ArgumentException(nameof(ch));
        }

        /// <summary>
        /// Get the Base32 character of a 5 bit value
        /// </summary>
        /// <param name="value">Value between 0 and 31</param>
        /// <returns>Base32 character</returns>
        private static char ToBase32Char(byte value)
        {
            if (value < 26)
                return (char)(value + 'A');
            if (value < 32)
                return (char)(value + 24);

            throw new ArgumentException(nameof(value));
        }

        /// <summary>
        /// Check if character belongs to the Base32 alphabet
        /// </summary>
        /// <param name="ch">Character to check</param>
        /// <returns>True if valid</returns>
        private static bool IsValidBase32Char(char ch)
        {
            return (ch >= 'A' && ch <= 'Z')
                || (ch >= '2' && ch <= '7')
                || (ch >= 'a' && ch <= 'z');
        }
    }
}
