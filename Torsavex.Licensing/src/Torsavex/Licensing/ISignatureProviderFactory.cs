/*
 * Creates a signature provider chosen by a name string.
 */
namespace Torsavex.Licensing
{
    public interface ISignatureProviderFactory
    {
        ISignatureProvider CreateSignatureProvider(string name);
    }
}
