/*
 * Signs byte arrays and verifies signatures over them under a named algorithm.
 */
namespace Torsavex.Licensing
{
    public interface ISignatureProvider
    {
        string AlgorithmName { get; }

        byte[] SignData(byte[] data);

        bool VerifyData(byte[] data, byte[] signature);
    }
}
