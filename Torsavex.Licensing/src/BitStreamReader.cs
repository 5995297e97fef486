/*
 * Reads values from a stream bit by bit, most significant bit first, so fields need not start on
 * byte boundaries. Each reader first calls EnsureBits to pull just enough whole bytes into a small
 * buffer. It then decodes bytes directly when no partial byte is pending, or hands off to
 * ReadBufferedBits, which joins bits across buffer bytes. The shared state is buffer[0], which
 * holds any partly used byte, and bitPosition, the count of its bits already consumed. Multi-byte
 * integers are big-endian; strings, dates and length-prefixed arrays build on a variable-length
 * unsigned integer.
 */
using System;
using System.IO;
using System.Text;

internal sealed class BitStreamReader : IDisposable
{
    private Stream stream;
    private Encoding textEncoding;
    private bool keepOpen;
    /// <summary>
    /// Holds the partly used byte at index 0 and freshly read bytes after it; 10 bytes covers a
    /// 64-bit read needing 1 pending byte plus 8 new ones.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Bits of buffer[0] already consumed, 0 to 7; 0 means nothing is pending and the next read
    /// starts on a fresh stream byte.
    /// </summary>
    private int bitPosition;

    public Stream BaseStream
    {
        get { return stream; }
    }

    public BitStreamReader(Stream input) : this(input, Encoding.UTF8, false)
    {}

    public BitStreamReader(Stream input, Encoding encoding, bool leaveOpen)
    {
        if (input == null)
        {
            throw new ArgumentNullException("BitStreamException");
        }
        if (encoding == null)
        {
            throw new ArgumentNullException("NullEndocderException");
        }
        stream = input;
        textEncoding = encoding;
        keepOpen = leaveOpen;
        buffer = new byte[10];
    }

    protected void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (stream != null)
            {
                if (!keepOpen)
                {
                    stream.Close();
                }
            }
        }
        stream = null;
        textEncoding = null;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    internal static void ThrowEndOfStream()
    {
        throw new System.IO.EndOfStreamException();
    }

    internal void AlignToByte()
    {
        // Drops any unread bits of buffer[0], so the next read fetches a new byte from the stream.
        bitPosition = 0;
    }

    public bool ReadBoolean()
    {
        EnsureBits(1);
        return ReadBufferedBits(1) > (long)0;
    }

    public long ReadBits(int bitCount)
    {
        if (bitCount <= 0 || bitCount > 64)
        {
            throw new ArgumentOutOfRangeException("Bit count out of range");
        }
        EnsureBits(bitCount);
        return ReadBufferedBits(bitCount);
    }

    public byte ReadByte()
    {
        EnsureBits(8);
        if (bitPosition != 0)
        {
            return (byte)ReadBufferedBits(8);
        }
        // Aligned case: EnsureBits put the whole byte in buffer[0] and bitPosition stays 0.
        return buffer[0];
    }

    public byte[] ReadBytes(int byteCount)
    {
        if (byteCount == 0)
        {
            return new byte[0];
        }
        // On seekable streams a too-short remainder fails before any bytes are consumed.
        if (stream.CanSeek && stream.Length - stream.Position < byteCount)
        {
            ThrowEndOfStream();
        }
        byte[] buf = new byte[byteCount];
        int i = 0;
        // Aligned data is copied straight from the stream, looping because Read may return fewer
        // bytes than asked; otherwise each byte is rebuilt from bits.
        if (bitPosition == 0)
        {
            while (i < byteCount)
            {
                int read = stream.Read(buf, i, byteCount - i);
                if (read <= 0)
                {
                    ThrowEndOfStream();
                }
                i += read;
            }
        }
        else
        {
            for (; i < byteCount; i++)
            {
                EnsureBits(8);
                buf[i] = (byte)ReadBufferedBits(8);
            }
        }
        return buf;
    }

    public int ReadInt32()
    {
        EnsureBits(32);
        if (bitPosition != 0)
        {
            return (int)ReadBufferedBits(32);
        }
        // Big-endian: buffer[0] is the most significant byte.
        return buffer[3]
               | buffer[2] << 8
               | buffer[1] << 16
               | buffer[0] << 24;
    }

    public long ReadInt64()
    {
        EnsureBits(64);
        if (bitPosition == 0)
        {
            uint first = (uint) (buffer[7]
                | buffer[6] << 8
                | buffer[5] << 16
                | buffer[4] << 24);
            uint second = (uint) (buffer[3]
                | buffer[2] << 8
                | buffer[1] << 16
                | buffer[0] << 24);
            // second, built from buffer[0..3], is the high half.
            return ((long) second << 32) | first;
        }
        return ReadBufferedBits(64);
    }

    public ushort ReadUInt16()
    {
        EnsureBits(16);
        if (bitPosition != 0)
        {
            return (ushort) ReadBufferedBits(16);
        }
        return (ushort) (buffer[1] | (buffer[0] << 8));
    }

    public string ReadString()
    {
        int len = (int)ReadEncodedUInt32();
        if (len == 0)
        {
            return string.Empty;
        }
        var buf = ReadBytes(len);
        return textEncoding.GetString(buf, 0, buf.Length);
    }

    public DateTime ReadCompactDate()
    {
        var num = ReadUInt16();
        // Bit layout from the low end: 5 bits day, 4 bits month, 7 bits years after 2000; 0x1A2F
        // splits into day 15, month 1 and year offset 13.
        var day = num & 0x1F;
        var month = ((num >> (5)) & 0x0F);
        var year = ((num >> 9 )) + 2000;
        return new DateTime(year, month, day);
    }

    public DateTime ReadFullDate()
    {
        int year = (int)ReadEncodedUInt32();
        // Same day and month bits as ReadCompactDate; the top 7 bits are ignored because the year
        // was read separately.
        var num = ReadUInt16();
        var day = num & 0x1F;
        var month = ((num >> (5)) & 0x0F);
        return new DateTime(year, month, day);
    }

    public uint ReadEncodedUInt32()
    {
        uint first = ReadByte();
        // Prefix 0 carries 7 bits in one byte, 10 carries 14 bits over two bytes, and 11 carries
        // 30 bits over four; for example 0x81 0x02 yields (0x01 << 8) | 0x02 = 258.
        if ((first & 0x80) == 0)
        {
            return first;
        }
        if ((first & 0x40) == 0)
        {
            return ((first & 0x7F) << 8) | ReadByte();
        }
        return ((first & 0x3f) << 24)
               | ((uint)ReadByte() << 16)
               | ((uint)ReadByte() << 8)
               | ReadByte();
    }

    public byte[] ReadLengthPrefixedBytes()
    {
        var lenght = (int)ReadEncodedUInt32();
        // Lengths above 255 drop the unread bits of the current byte, so the payload starts on the
        // next stream byte.
        if (lenght > 255)
        {
            AlignToByte();
        }
        if (lenght <= 0)
        {
            return new byte[0];
        }
        var buf = ReadBytes(lenght);
        return buf;
    }

    private void EnsureBits(int bitCount)
    {
        // left is the count of unread bits in buffer[0]; new bytes go after it at index 1, or at
        // index 0 when nothing is pending. Example: bitPosition 3 and 8 bits wanted gives left 5,
        // so one byte is read into buffer[1].
        var left = bitPosition != 0 ? 8 - bitPosition : 0;
        if (bitCount > left)
        {
            bitCount -= left;
            int bytes = (bitCount / 8) + (((bitCount % 8) == 0) ? 0 : 1);
            var actuallyread =
                stream.Read(buffer,
                    left == 0 ? 0 : 1, bytes);
            // A single Read call must fill the request; a short read is treated as end of stream.
            if (actuallyread != bytes)
            {
                ThrowEndOfStream();
            }
        }
    }

    private long ReadBufferedBits(int bitCount)
    {
        var initialBitOffset = 8 - bitPosition;
        // The request fits inside buffer[0]: take bits from bitPosition and advance it.
        if (bitCount < initialBitOffset)
        {
            var result = PeekBits(0,
                bitPosition, bitCount);
            bitPosition += bitCount;
            return result;
        }
        long value = PeekBits(0,
            bitPosition, initialBitOffset);
        // Otherwise finish buffer[0], append whole bytes from buffer[1] on, then any final partial
        // bits.
        bitPosition = 0;
        bitCount -= initialBitOffset;
        if (bitCount == 0)
        {
            return value;
        }
        var bytes = bitCount / 8;
        var i = 0;
        for (; i < bytes; i++)
        {
            value <<= 8;
            value |= buffer[i + 1];
        }
        bitPosition = bitCount % 8;
        if (bitPosition > 0)
        {
            value <<= bitPosition;
            i++;
            value |= (byte)PeekBits(i, 0, bitPosition);
            // The partly used byte moves to buffer[0] so bitPosition points into it for the next
            // read. Example: bitPosition 3 and 8 bits take the low 5 bits of buffer[0] and the top
            // 3 of buffer[1], which becomes buffer[0] with bitPosition 3.
            buffer[0] = buffer[i];
        }
        return value;
    }

    /// <summary>
    /// Extracts bitCount bits starting bitOffset from the top of the byte; offset 3 and count 5
    /// give shift 0 and mask 0x1F.
    /// </summary>
    private int PeekBits(int bufferPos, int bitOffset, int bitCount)
    {
        int rightShift = 8 - (bitCount + bitOffset);
        return (buffer[bufferPos] >> (rightShift))
               & (0xFF >> (8 - bitCount));
    }
}
