/*
 * Reads and writes a fixed binary key layout. The byte-array constructor parses the input, checks
 * several fixed marker fields, and keeps the trailing header and data bytes. Serialize writes the
 * same layout back, and ToBytes and ToString both reuse it.
 */
using System;
using System.IO;

internal sealed class LicenseBlob
{
    public LicenseBlob() {}
    public LicenseBlob(byte[] input)
    {
        readFromIO(new BinaryReader(new MemoryStream(input)));
    }

    uint m_key;
    uint m_keylen;
    /// <summary>
    /// Holds bitlength / 8 bytes, so a bit length of 1024 gives 128 bytes.
    /// </summary>
    byte[] m_data;
    byte[] m_header;

    public byte[] Data { get { return m_data; } }
    /// <summary>
    /// Exposes the four header bytes, not m_key.
    /// </summary>
    public byte[] Key { get { return m_header; } }

    void readFromIO(BinaryReader fsys)
    {
        try
        {
            this.m_key = fsys.ReadUInt32();
            this.m_keylen = fsys.ReadUInt32();

            // This length field is skipped; Serialize writes it as 20 plus the data length.
            fsys.ReadInt32();

            if (fsys.ReadByte() != 0x06)
                throw new InvalidOperationException("Invalid - Signature Line");

            if (fsys.ReadByte() != 0x02)
                throw new InvalidOperationException("Invalid - blob version is not 2");

            fsys.ReadUInt16();

            if (fsys.ReadUInt32() != 0x00002400)
                throw new InvalidOperationException("Invalid - ALG_TYPE is not ANY");

            if (fsys.ReadUInt32() != 0x31415352)
                throw new InvalidOperationException("Invalid - ALG_MAGIC is not RSA2");

            uint bitlength = fsys.ReadUInt32();

            m_header = Utilities.ReadReversedBytes(fsys, 4);
            m_data = Utilities.ReadReversedBytes(fsys, (int)(bitlength / 8));
        }
        catch (IOException e)
        {
            // Truncated input raises EndOfStreamException, which is an IOException, so it surfaces
            // here as InvalidOperationException.
            throw new InvalidOperationException("Failed to read rsa key from <" + fsys + ">." , e);
        }
    }

    public byte[] ToBytes()
    {
        return Serialize(this.m_key, this.m_keylen, this.m_data, this.m_header);
    }

    internal static byte[] Serialize(uint key, uint keylen, byte[] data, byte[] header)
    {
        // The same key value is also written into the type field, so only blobs whose first field
        // holds this value can be written back.
        if (key != 0x00002400)
            throw new ArgumentException("Failed to getBuffer from binaryReader<key is not 0x00002400>.");


        var mStream = new MemoryStream();
        var fsys = new BinaryWriter(mStream);

        fsys.Write(key);
        fsys.Write(keylen);
        fsys.Write((20 + data.Length));
        fsys.Write((byte)0x06);
        fsys.Write((byte)0x02);
        fsys.Write((ushort)0x0000);
        fsys.Write(key);
        fsys.Write((uint)0x31415352);
        // For 128 data bytes this writes 1024, and the earlier length field gets 148.
        fsys.Write((data.Length * 8));

        Utilities.WriteReversedBytes(fsys, header);
        Utilities.WriteReversedBytes(fsys, data);


        return mStream.ToArray();
    }

    public override string ToString()
    {
        return Utilities.ToHexString(ToBytes(), false);
    }

}
