/*
 * Describes a signature key: its algorithm, an optional size, which key halves are present, and a
 * settable GenerateKeyInfo flag.
 */
namespace Torsavex.Licensing
{
    public interface ISignatureKeyInfo
    {
        string AlgorithmName { get; }

        bool HasKeySize { get; }

        int KeySize { get; }

        bool HasPublicKey { get; }

        bool HasPrivateKey { get; }

        bool GenerateKeyInfo { get; set; }
    }
}
