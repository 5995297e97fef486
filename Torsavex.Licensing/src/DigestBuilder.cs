using System;
using System.Security.Cryptography;

/// <summary>
/// A seeded 128-bit digest: MD5 over the seed's bytes followed by the data.
/// </summary>
internal sealed class DigestBuilder : HashAlgorithm
{
    private readonly byte[] seed;
    private readonly IncrementalHash md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);

    public DigestBuilder(int seed)
    {
        this.seed = BitConverter.GetBytes(seed);
        HashSizeValue = 128;
        Initialize();
    }

    public override void Initialize()
    {
        md5.GetHashAndReset();
        md5.AppendData(seed);
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        md5.AppendData(array, ibStart, cbSize);
    }

    protected override byte[] HashFinal()
    {
        return md5.GetHashAndReset();
    }
}
