using System;
using Torsavex.Licensing;

/// <summary>
/// Chooses ECDsa signature key provider
/// </summary>
internal static class SignatureProviderFactory
{
    /// <summary>
    /// Creates ECDsa signature key provider for the given key size
    /// </summary>
    public static ISignatureKeyInfo2 CreateForKeySize(ECDsaKeySize eCDsaKeySize)
    {
        switch (eCDsaKeySize)
        {
            case ECDsaKeySize.KeySize112bit:
                {
                    return new EcdsaKeySize112Provider();
                }
            case ECDsaKeySize.KeySize192bit:
                {
                    return new EcdsaKeySize192Provider();
                }
            case ECDsaKeySize.KeySize256bit:
                {
                    return new Ecdsa256KeyData();
                }
            case ECDsaKeySize.KeySize384bit:
                {
                    return new Ecdsa384KeyData();
                }
            case ECDsaKeySize.KeySize521bit:
                {
                    return new Ecdsa521KeyData();
                }
            default:
                throw new ArgumentException("eCDsaKeySize is not supported");
        }
    }

    /// <summary>
    /// Creates ECDsa signature key provider basing on the length of the passed signature
    /// </summary>
    /// <param name="signature">The signature whose length selects the provider</param>
    /// <returns>ECDsa provider whose key size matches the signature length.</returns>
    public static ISignatureKeyInfo2 CreateFromSignatureLength(byte[] signature)
    {
        int lengthSource = signature.Length;
        switch (lengthSource)
        {
            case var iResult when (28 <= iResult) && (iResult <= 29):
                {
                    return new EcdsaKeySize112Provider();
                }
            case var iResult when (48 <= iResult) && (iResult <= 49):
                {
                    return new EcdsaKeySize192Provider();
                }
            case var iResult when (64 <= iResult) && (iResult <= 65):
                {
                    return new Ecdsa256KeyData();
                }
            case var iResult when (96 <= iResult) && (iResult <= 97):
                {
                    return new Ecdsa384KeyData();
                }
            case var iResult when (130 <= iResult) && (iResult <= 133):
                {
                    return new Ecdsa521KeyData();
                }
            default:
                throw new ArgumentException($"Length of source is not supported: {lengthSource}");
        }
    }

    /// <summary>
    /// Creates ECDsa signature key provider basing on the length of the passed signature in its shorter form
    /// </summary>
    /// <param name="signature">The signature whose length selects the provider</param>
    /// <returns>ECDsa provider whose key size matches the signature length.</returns>
    public static ISignatureKeyInfo2 CreateFromRsaSignatureLength(byte[] signature)
    {
        int lengthSource = signature.Length;
        switch (lengthSource)
        {
            case var iResult when (12 <= iResult) && (iResult <= 14):
                {
                    return new EcdsaKeySize112Provider();
                }
            case var iResult when (23 <= iResult) && (iResult <= 25):
                {
                    return new EcdsaKeySize192Provider();
                }
            case var iResult when (32 <= iResult) && (iResult <= 33):
                {
                    return new Ecdsa256KeyData();
                }
            case var iResult when (48 <= iResult) && (iResult <= 49):
                {
                    return new Ecdsa384KeyData();
                }
            case var iResult when (65 <= iResult) && (iResult <= 66):
                {
                    return new Ecdsa521KeyData();
                }
            default:
                throw new ArgumentException($"Length of source is not supported: {lengthSource}");
        }
    }
}
