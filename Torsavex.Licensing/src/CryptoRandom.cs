/*
 * Every override draws fresh bytes from a RandomSource and converts them, reusing one 4-byte
 * buffer shared by all calls; NextBytes fills the caller's array directly.
 */
using System;

internal sealed class CryptoRandom : Random
{
    private RandomSource _source = new RandomSource();

    private byte[] _buffer = new byte[4];

    public CryptoRandom()
    {
    }


    public override int Next()
    {
        this._source.NextBytes(this._buffer);
        // Masking the sign bit gives 0 through int.MaxValue.
        return BitConverter.ToInt32(this._buffer, 0) & 2147483647;
    }

    public override int Next(int maxValue)
    {
        if (maxValue < 0)
        {
            throw new ArgumentOutOfRangeException(StringDecoder.DecodeString("ဋ", 63133));
        }
        return this.Next(0, maxValue);
    }

    public override int Next(int minValue, int maxValue)
    {
        if (minValue > maxValue)
        {
            throw new ArgumentOutOfRangeException(StringDecoder.DecodeString("ဢ", 58958));
        }

        if (maxValue == minValue)
        {
            return minValue;
        }

        // The range is computed as a long, so wide spans such as int.MinValue to int.MaxValue
        // don't overflow.
        long rng = (long) maxValue - minValue;
        long v = rng;
        this._source.NextBytes(this._buffer);
        uint u = BitConverter.ToUInt32(this._buffer, 0);
        long d = 4294967296L;
        long c = d % v;
        // Values in the top remainder of the 2^32 range are redrawn so the modulo stays uniform;
        // for a range of 3, c is 1 and only u = 4294967295 retries.
        if ((long) u >= d - c)
        {
            return Next(minValue, maxValue);
        }
        return (int) (minValue + (long) u % v);
    }

    public override double NextDouble()
    {
        this._source.NextBytes(this._buffer);
        // Dividing by 2^32 keeps the result in [0, 1).
        return BitConverter.ToUInt32(this._buffer, 0) / 4294967296.0;
    }

    public override void NextBytes(byte[] buffer)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(StringDecoder.DecodeString("ဢ", 60177));
        }
        this._source.NextBytes(buffer);
    }
}
