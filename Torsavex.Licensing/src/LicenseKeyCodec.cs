/*
 * Builds and checks license keys made of Alphabet characters, and derives a 16-byte signature from
 * hardware identifiers. A key is laid out as one character per seed byte, four characters carrying
 * an integer masked with bits of the first four key characters, two characters per data byte, and
 * five check characters taken from a digest over the seed characters, the value characters and the
 * raw data. ValidateKey rebuilds the seed characters and the digest from the caller's seed and
 * data and compares them with the key, while ExtractValue and ExtractData read the value and data
 * back at fixed offsets. FormatKey adds hyphens for display, and all three readers strip them
 * first. GetComputerSignature gathers the selected hardware strings and XORs their salted digests
 * into one signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Torsavex.Licensing;

internal static class LicenseKeyCodec
{
    /// <summary>
    /// Serves both as the digit set for BaseConversion and as the table that seed and digest bytes
    /// are reduced into with the modulo operator, so it must not be empty or every such lookup
    /// throws DivideByZeroException.
    /// </summary>
    private static readonly string Alphabet;
    /// <summary>
    /// Each seed byte picks one entry by its value modulo the table length; GenerateKey and
    /// ValidateKey must read the same table or no generated key would validate.
    /// </summary>
    private static readonly int[] Multipliers;

    static LicenseKeyCodec()
    {
        Alphabet = StringDecoder.DecodeString("", 60903);

        Multipliers = new int[] { -442414006, 936636726, -1679596603, 1350301598, -1140100757, 506191622, -96360328, -1755418106, 1657219311, -1980732419, 1105230800, -846161360, 1680005145, -1250649290, -1362257003, 1580698664, 462081679, -1384156985, 1029727464, 1516366450, -2104362257, -1613600914, -1793241273, 587859941, -1763815255, -546430535, 1607814327, 1487025696, 525286443, -479019517, -1118493949, 819132365, -1769849382, 167762543, -1756838276, 1882774117, -1046078627, 964460570, 1281637451, -363234746, 691953644, 288512328, -1935548147, 39035205, 1363603177, -258331785, -1843551003, -915106307, 54978621, 1930940691, 104626123, -424906023, -1947834278, 1065240466, -1505904808, -1524670771, 926342087, -57699580, -192501397, 576785624, -2139397367, 695712998, -1225754489, -460835761, -2019417487, -2002751591, 888757763, -1349510970, -409371596, -192496572, -689025178, -1995320827, 517817501, 1654503819, -300272545, -580412751, -1706247866, -174692427, -37413367, 1826034277, -395208004, -1425902416, 1191412546, -48376957, 467570909, 1618003449, 414629864, -1139050396, 1523591642, 1084280826, -1824746380, -194529087, 2056701238, 129350138, -589438821, -825613105, 233128394, 1194893868, -1193684686, -242048343 };
    }

    /// <summary>
    /// The result has seed.Length + 4 + 2 * data.Length + 5 characters, and the 25-character
    /// minimum in the readers matches a 16-byte seed. The buffer mirrors the key but keeps data as
    /// raw bytes rather than as text, and is the input to the digest.
    /// </summary>
    public static string GenerateKey(int value, byte[] seed, byte[] data)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // A null data array is treated as empty, so the key has no data section and only the seed
        // and value parts feed the digest.
        if (data == null) data = new byte[0];

        byte[] buffer = new byte[seed.Length + 4 + data.Length];

        for (int index = 0; index < seed.Length; index++)
        {
            int current = seed[index];

            int multiplier = Multipliers[current % Multipliers.Length];

            // Each part XORs the seed byte with one of the multiplier's four bytes, from lowest to
            // highest; masking with 0xFF after the shift also drops the sign bits a negative
            // multiplier spreads on a right shift.
            int part0 = current ^ (multiplier & 0xFF);

            int part1 = current ^ ((multiplier >> 8) & 0xFF);

            int part2 = current ^ ((multiplier >> 16) & 0xFF);

            int part3 = current ^ ((multiplier >> 24) & 0xFF);

            // The cast to byte applies before the modulo, so the mixed value is cut to 0..255 and
            // then reduced to an index into Alphabet.
            int charIndex = (byte)((part0 | part1) ^ (part2 | part3)) % Alphabet.Length;

            char keyChar = Alphabet[charIndex];

            // The buffer keeps the low byte of the key character, not the raw seed byte, so the
            // digest and the check below depend on the characters actually written into the key.
            buffer[index] = (byte)(keyChar);

            sb.Append(keyChar);
        }
        {
            // Reads the first four key characters as a little-endian Int32 and keeps the low 20
            // bits, e.g. bytes 0x41, 0x42, 0x43, 0x44 give 0x44434241 & 0xFFFFF = 0x34241;
            // ExtractValue recomputes this from the key text to remove the mask.
            int check = BitConverter.ToInt32(buffer, 0) & 0xfffff;

            // The value is XORed with the check and padded on the left to four characters with
            // Alphabet[0]; only the first four characters are copied below, so the value section
            // is always exactly four characters wide.
            string encodedValue = BaseConversion.ToBaseString(value ^ check, Alphabet).PadLeft(4, Alphabet[0]);

            for (int position = 0; position < 4; position++)
            {
                char valueChar = encodedValue[position];

                buffer[seed.Length + position] = (byte)(valueChar);

                sb.Append(valueChar);
            }
            for (int dataIndex = 0; dataIndex < data.Length; dataIndex++)
            {
                byte dataByte = data[dataIndex];

                // Each byte takes exactly two characters after padding, which is what lets
                // ExtractData split the data section into fixed pairs.
                string encodedByte = BaseConversion.ToBaseString(dataByte, Alphabet).PadLeft(2, Alphabet[0]);

                sb.Append(encodedByte);

                buffer[seed.Length + 4 + dataIndex] = dataByte;
            }
            DigestBuilder digestBuilder = new DigestBuilder(531495873);
            {
                byte[] digest = digestBuilder.ComputeHash(buffer, 0, buffer.Length);

                // Five digest bytes, at indexes 0, 4, 9, 13 and 15, become the last five
                // characters; ValidateKey reads them back from the end of the key, so their
                // position does not depend on the data length.
                sb.Append(Alphabet[digest[0] % Alphabet.Length]);

                sb.Append(Alphabet[digest[4] % Alphabet.Length]);
                sb.Append(Alphabet[digest[9] % Alphabet.Length]);
                sb.Append(Alphabet[digest[13] % Alphabet.Length]);
                sb.Append(Alphabet[digest[15] % Alphabet.Length]);

                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Returns -1 when the key, with hyphens removed, is shorter than 25 characters or the value
    /// section fails to parse; the digest is not checked, so ValidateKey is what proves the key
    /// genuine.
    /// </summary>
    public static int ExtractValue(string key)
    {
        key = key.Replace("-", string.Empty);

        if (key.Length < 25)
        {
            return -1;
        }

        byte[] prefix = new byte[4];

        for (int index = 0; index < 4; index++)
        {
            char keyChar = key[index];

            prefix[index] = (byte)(keyChar);
        }
        int check = BitConverter.ToInt32(prefix, 0) & 0xfffff;

        int encodedValue;

        // The value is read at offsets 16 to 19, which is where GenerateKey puts it only when the
        // seed has 16 bytes.
        if (!BaseConversion.TryParseBaseInt(key.Substring(16, 4), Alphabet, out encodedValue))
        {
            return -1;
        }
        return encodedValue ^ check;
    }

    /// <summary>
    /// The data section is whatever lies between offset 20 and the five check characters, e.g. a
    /// 31-character key gives 6 characters and so 3 bytes.
    /// </summary>
    public static byte[] ExtractData(string key)
    {
        key = key.Replace("-", string.Empty);

        int dataLength = key.Length - 25;

        // A data section that is empty or has an odd length yields an empty array rather than an
        // error.
        if ((dataLength % 2) != 0 || dataLength <= 0)
        {
            return new byte[0];
        }
        byte[] data = new byte[dataLength / 2];

        string encodedData = key.Substring(20, dataLength);

        for (int position = 0; position < encodedData.Length; position += 2)
        {
            int parsed;

            // A pair that fails to parse leaves its byte at 0, and a parsed value above 255 is cut
            // to its low byte by the cast.
            if (BaseConversion.TryParseBaseInt(encodedData.Substring(position, 2), Alphabet, out parsed))
            {
                data[position / 2] = (byte)(parsed);
            }
        }
        return data;
    }

    /// <summary>
    /// Rejects the key at the first mismatch. The seed characters are compared directly, the value
    /// characters are taken from the key as they stand and are covered only by the digest, and the
    /// data comes from the caller rather than from the key text, so a key validates only against
    /// the same seed and data used to generate it.
    /// </summary>
    public static bool ValidateKey(string key, byte[] seed, byte[] data)
    {
        key = key.Replace("-", string.Empty);

        if (key.Length < 25)
        {
            return false;
        }

        // The same null-to-empty rule as GenerateKey is needed so the buffer and digest are
        // rebuilt identically.
        if (data == null) data = new byte[0];

        byte[] buffer = new byte[seed.Length + 4 + data.Length];

        for (int index = 0; index < seed.Length; index++)
        {
            byte current = seed[index];

            int multiplier = Multipliers[current % Multipliers.Length];

            int part0 = current ^ (multiplier & 0xFF);

            int part1 = current ^ ((multiplier >> 8) & 0xFF);

            int part2 = current ^ ((multiplier >> 16) & 0xFF);

            int part3 = current ^ ((multiplier >> 24) & 0xFF);

            char expected = Alphabet[(byte)((part0 | part1) ^ (part2 | part3)) % Alphabet.Length];

            if (expected != key[index])
            {
                return false;
            }
            buffer[index] = (byte)(expected);
        }
        for (int position = 0; position < 4; position++)
        {
            buffer[seed.Length + position] = (byte)(key[seed.Length + position]);
        }
        for (int dataIndex = 0; dataIndex < data.Length; dataIndex++)
        {
            buffer[seed.Length + 4 + dataIndex] = data[dataIndex];
        }
        // Must be built with the same argument as in GenerateKey, or the five check characters
        // would never match.
        DigestBuilder digestBuilder = new DigestBuilder(531495873);
        {
            byte[] digest = digestBuilder.ComputeHash(buffer, 0, buffer.Length);

            int keyLength = key.Length;

            if (Alphabet[digest[0] % Alphabet.Length] != key[keyLength - 5])
            {
                return false;
            }
            if (Alphabet[digest[4] % Alphabet.Length] != key[keyLength - 4])
            {
                return false;
            }
            if (Alphabet[digest[9] % Alphabet.Length] != key[keyLength - 3])
            {
                return false;
            }
            if (Alphabet[digest[13] % Alphabet.Length] != key[keyLength - 2])
            {
                return false;
            }
            if (Alphabet[digest[15] % Alphabet.Length] != key[keyLength - 1])
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Splits the key into groups of partLength joined by '-', with a shorter final group, e.g.
    /// "ABCDEFGHIJ" with 4 becomes "ABCD-EFGH-IJ"; a null key throws, a negative length throws, and
    /// zero returns the key unchanged.
    /// </summary>
    public static string FormatKey(string key, int partLength)
    {
        if (key == null) throw new ArgumentNullException("key");

        if (partLength < 0) throw new ArgumentOutOfRangeException("parts", "Must be > 0.");

        if (partLength <= 0) return key;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        int position = 0;

        int length = key.Length;

        while (position < length)
        {
            if (position != 0)
            {
                builder.Append('-');
            }
            // When the remaining text is shorter than partLength, or exactly as long, the else
            // branch takes the rest of the key, so Substring never runs past the end.
            if ((position + partLength) < length)
            {
                builder.Append(key.Substring(position, partLength));
            }
            else
            {
                builder.Append(key.Substring(position, length - position));
            }

            position += partLength;
        }
        return builder.ToString();
    }

    //! This method gets unique information from the hardware and the operating system.
    //! It then produces a byte array specifically identifying the user's computer.
    public static byte[] GetComputerSignature(Torsavex.Licensing.ISystemInformation systemInformation, HardwareComponents hardwareComponents, byte[] salt)
    {
        //! "systemInformation" - interface to access hardware information of the computer.
        //! "hardwareComponents" - hardware components to account for.
        //! "salt" - extra data to be added to the computer signature.

        //! Get hardware data in the constant order.
        var components = new List<string>();                    //! Store hardware data.
        {
            // Each selected component that comes back empty throws instead of being skipped, so
            // the signature is never silently built from fewer parts than were requested.
            if ((hardwareComponents & HardwareComponents.Cpu) == HardwareComponents.Cpu)
            {
                var processorId = systemInformation.ProcessorId;

                if (processorId.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                components.Add(processorId);
            }
            if ((hardwareComponents & HardwareComponents.Ethernet) == HardwareComponents.Ethernet)
            {
                var ethernetCards = systemInformation.EthernetCards;

                if (ethernetCards.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                // Every Ethernet card string is added as a separate component, as are the disk
                // serial numbers below.
                components.AddRange(ethernetCards);
            }
            if ((hardwareComponents & HardwareComponents.Disk) == HardwareComponents.Disk)
            {
                var diskSerialNumbers = systemInformation.DiskSerialNumbers;

                if (diskSerialNumbers.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                components.AddRange(diskSerialNumbers);
            }
            if ((hardwareComponents & HardwareComponents.Motherboard) == HardwareComponents.Motherboard)
            {
                var motherboardSerialNumber = systemInformation.MotherboardSerialNumber;

                if (motherboardSerialNumber.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                components.Add(motherboardSerialNumber);
            }
            if ((hardwareComponents & HardwareComponents.Bios) == HardwareComponents.Bios)
            {
                var biosSerialNumber = systemInformation.BiosSerialNumber;

                if (biosSerialNumber.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                components.Add(biosSerialNumber);
            }
            if ((hardwareComponents & HardwareComponents.SystemName) == HardwareComponents.SystemName)
            {
                var systemName = systemInformation.SystemName;

                if (systemName.Length == 0)
                {
                    throw new InvalidOperationException("A required hardware component of the current device could not be identified.");
                }
                components.Add(systemName);
            }
        }
        return ComputeSignature(components.ToArray(), salt);
    }
    /// <summary>
    /// The signature starts as 16 zero bytes and each component's salted digest is XORed into it,
    /// so the result does not depend on component order. Two identical strings cancel each other
    /// out, and an empty component list returns 16 zero bytes.
    /// </summary>
    private static byte[] ComputeSignature(string[] components, byte[] salt)
    {
        byte[] content;

        byte[] signature = new byte[16];

        byte[] saltBytes = salt;

        if (saltBytes == null)
        {
            saltBytes = new byte[0];
        }
        byte[] hash;

        DigestBuilder digestBuilder = new DigestBuilder(531495873);

        for (int index = 0; index < components.Length; index++)
        {
            string component = components[index];

            {
                content = Encoding.UTF8.GetBytes(component);

                // The salt goes in front of each component's bytes before hashing, so the same
                // hardware with a different salt gives a different signature.
                content = Concat(saltBytes, content);

                hash = digestBuilder.ComputeHash(content, 0, content.Length);

                signature = XorBytes(signature, hash);
            }
        }
        return signature;
    }
    /// <summary>
    /// Changes target in place and returns it, reading one mask byte per target byte, so the digest
    /// must be at least 16 bytes long.
    /// </summary>
    private static byte[] XorBytes(byte[] target, byte[] mask)
    {
        for (var index = 0; index < target.Length; index++)
        {
            target[index] ^= mask[index];
        }
        return target;
    }
    /// <summary>
    /// Returns a new array with first followed by second, and changes neither input.
    /// </summary>
    private static byte[] Concat(byte[] first, byte[] second)
    {
        var result = new byte[first.Length + second.Length];

        first.CopyTo(result, 0);

        second.CopyTo(result, first.Length);

        return result;
    }
}
