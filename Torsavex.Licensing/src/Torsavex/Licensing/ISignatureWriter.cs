/*
 * Writes key material to a stream as PEM, optionally the public key only.
 */
using System.IO;

namespace Torsavex.Licensing
{
    public interface ISignatureWriter
    {
        void WritePem(Stream stream, bool publicKeyOnly);
    }
}
