using System;
using System.IO;
using System.Text;

/// <summary>
/// Writes primitive types in binary to a stream, buffering partial bytes so that single bits can be written.
/// </summary>
internal sealed class BitWriter : IDisposable
{
    private Stream output;
    private Encoding encoding;
    private bool leaveOpen;
    private byte[] oBuffer;
    private int bitsBuffered;

    /// <summary>
    /// Initializes a new instance of the <see cref="BitWriter"/> class.
    /// </summary>
    /// <param name="output">The output stream.</param>
    public BitWriter(Stream output)
        : this(output, Encoding.UTF8, false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BitWriter"/> class.
    /// </summary>
    /// <param name="output">The output stream.</param>
    /// <param name="encoding">The encoding.</param>
    /// <param name="leaveOpen">if set to <c>true</c> leave the stream open after the component is finished.</param>
    /// <exception cref="ArgumentNullException">The argument 'output' cannot be null - or - The argument 'encoding' cannot be null.</exception>
    public BitWriter(Stream output, Encoding encoding, bool leaveOpen)
    {
        if (output == null)
        {
            throw new ArgumentNullException("output");
        }

        if (encoding == null)
        {
            throw new ArgumentNullException("encoding");
        }

        this.output = output;
        this.leaveOpen = leaveOpen;
        this.encoding = encoding;
        oBuffer = new byte[10];
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources;
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected void Dispose(bool disposing)
    {
        if (disposing)
        {
            Flush();

            var temp = output;
            output = null;
            if (temp != null)
            {
                // Dispose of the output stream if required.
                if (!leaveOpen)
                {
                    temp.Close();
                }
            }
        }

        output = null;
        encoding = null;
    }

    /// <summary>
    /// Releases all resources used by this instance.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    /// <summary>
    /// Flushes this instance.
    /// </summary>
    public void Flush()
    {
        if (bitsBuffered == 0)
        {
            return;
        }

        output.WriteByte(oBuffer[0]);

        oBuffer[0] = 0;
        bitsBuffered = 0;
    }
    
    /// <summary>
    /// Writes the specified value as a single bit.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(bool value)
    {
        this.WriteBitsBuffered((value == true) ? 1 : 0, sizeof (byte));
    }

    /// <summary>
    /// Writes the lowest bits of the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="numBits">The num bits.</param>
    /// <exception cref="ArgumentOutOfRangeException">The value must be between 1 and 64.;numBits</exception>
    public void WriteBits(long value, int numBits)
    {
        if (numBits <= 0 || numBits > 64)
        {
            throw new ArgumentOutOfRangeException("numBits");
        }

        this.WriteBitsBuffered(value, numBits);
    }

    /// <summary>
    /// Writes the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(byte value)
    {
        if (bitsBuffered == 0)
        {
            output.WriteByte(value);
        }
        else
        {
            this.WriteBitsBuffered(value, sizeof(byte) * 8);
        }
    }

    /// <summary>
    /// Writes the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <exception cref="ArgumentNullException">value</exception>
    public void Write(byte[] value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        var oldBitsBuffered = bitsBuffered;
        if (oldBitsBuffered == 0)
        {
            output.Write(value, 0, value.Length);
            return;
        }

        var i = 0;
        while (i < value.Length)
        {
            this.WriteBitsBuffered(value[i], sizeof(byte) * 8);
            ++i;
        }
    }

    /// <summary>
    /// Writes the specified value, most significant byte first.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(short value)
    {
        if (bitsBuffered == 0)
        {
            oBuffer[2] = (byte)value;
            oBuffer[1] = (byte)(value >> 8);

            output.Write(oBuffer, 1, sizeof(short));

            return;
        }

        this.WriteBitsBuffered(value, sizeof(short) * 8);
    }

    /// <summary>
    /// Writes the specified value, most significant byte first.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(int value)
    {
        if (bitsBuffered == 0)
        {
            oBuffer[4] = (byte)value;
            oBuffer[3] = (byte)(value >> 8);
            oBuffer[2] = (byte)(value >> 16);
            oBuffer[1] = (byte)(value >> 24);

            output.Write(oBuffer, 1, sizeof(int));

            return;
        }

        this.WriteBitsBuffered(value, sizeof(int) * 8);
    }

    /// <summary>
    /// Writes the specified value, most significant byte first.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(long value)
    {
        if (bitsBuffered == 0)
        {
            oBuffer[8] = (byte)value;
            oBuffer[7] = (byte)(value >> 8);
            oBuffer[6] = (byte)(value >> 0x10);
            oBuffer[5] = (byte)(value >> 0x18);
            oBuffer[4] = (byte)(value >> 0x20);
            oBuffer[3] = (byte)(value >> 40);
            oBuffer[2] = (byte)(value >> 0x30);
            oBuffer[1] = (byte)(value >> 0x38);

            output.Write(oBuffer, 1, sizeof(long));

            return;
        }

        this.WriteBitsBuffered(value, sizeof(long) * 8);
    }

    /// <summary>
    /// Writes the specified value, preceded by its encoded length. A null value is written as an empty string.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(string value)
    {
        var bytes = (value == null) ? new byte[0] : this.encoding.GetBytes(value);
        this.Write((uint)bytes.Length);
        for (var i = 0; i < bytes.Length; i++)
        {
            var value2 = bytes[i];
            this.Write(value2);
        }
    }

    /// <summary>
    /// Writes the specified value in a compact form of one, two or four bytes.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Write(uint value)
    {
        if (value < 128)
        {
            this.Write((byte)value);
            return;
        }

        if (value < 16384)
        {
            var num = (byte)(128u | (value >> 8));
            this.Write(num);
            this.Write((byte)(value & 255u));
            return;
        }

        this.Write((byte)((value >> 24) | 192u));
        this.Write((byte)((value >> 16) & 255u));
        this.Write((byte)((value >> 8) & 255u)); 
        this.Write((byte)(value & 255u));  
    }

    /// <summary>
    /// Writes the specified data preceded by its length. The data starts on a byte boundary.
    /// </summary>
    /// <param name="value">The value.</param>
    public void WriteBuffer(byte[] value)
    {
        var length = Utilities.IsNullOrEmptyArray(value) ? 0 : value.Length;
        this.Write((uint)length);
        if (length > 0)
        {
            this.Flush();
            this.Write(value);
        }
    }

    /// <summary>
    /// Writes the date of the specified value packed into two bytes, with the year limited to 2000 - 2127.
    /// </summary>
    /// <param name="value">The value.</param>
    public void WritePackedDate(DateTime value)
    {
        var num = value.Year - 2000;
        if (num < 0)
        {
            num = 0;
        }
        else if (num > 127)
        {
            num = 127;
        }

        var value2 = value.Day;
        value2 |= value.Month << 5;
        value2 |= num << 9;
        this.Write((short)value2);
    }

    /// <summary>
    /// Writes the date of the specified value as a compact year followed by day and month.
    /// </summary>
    /// <param name="value">The value.</param>
    public void WriteDate(DateTime value)
    {
        this.Write((uint)value.Year);
        var dayMonth = value.Day;
        dayMonth |= value.Month << 5;
        this.Write((short)dayMonth);
    }

    /// <summary>
    /// Writes the specified data, buffering it until it can be turned into a byte.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="numBits">The num bits.</param>
    private void WriteBitsBuffered(long value, int numBits)
    {
        var num = 8 - bitsBuffered;
        if (numBits < num)
        {
            var num2 = (byte)(255 >> 8 - numBits);
            bitsBuffered += numBits;
            oBuffer[0] |= (byte)((value & num2) << (num - numBits));
            return;
        }

        var numBits2 = numBits - num;
        oBuffer[0] |= (byte)((value >> numBits2) & (255 >> bitsBuffered));
        bitsBuffered = 0;
        if (numBits2 == 0)
        {
            output.WriteByte(oBuffer[0]);
            oBuffer[0] = 0;
            return;
        }

        var num3 = numBits2 / 8;

        int i;
        for (i = 1; i <= num3; ++i)
        {
            numBits2 -= 8;
            oBuffer[i] = (byte)(value >> numBits2);
        }

        output.Write(oBuffer, 0, i);

        bitsBuffered = numBits2 % 8;
        if (bitsBuffered > 0)
        {
            value <<= 8 - bitsBuffered;
            oBuffer[0] = (byte)value;
        }
        else
        {
            oBuffer[0] = 0;
        }
    }
}
