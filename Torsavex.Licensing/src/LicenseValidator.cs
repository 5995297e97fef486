using Torsavex.Licensing;

sealed class LicenseValidator
{
    public LicenseValidator()
    {

    }

    public bool IsLicenseValid(string licenseString, byte[] data, byte[] signature)
    {
        var coder = new Base32Encoding();
        var w = coder.Decode(licenseString);
        var keyInfo = SignatureProviderFactory.CreateFromSignatureLength(w);

        var kp = new EcPrivateKey(keyInfo.Info.DecodePoint(w), keyInfo.Options);

        var verifier = new SignatureVerifier();

        verifier.Init(false, kp);

        var dg = new DigestAccumulator();

        dg.BlockUpdate(data, 0, data.Length);

        var hash = new byte[20];
        dg.DoFinal(hash, 0);

        return verifier.VerifySignature(hash, new BigNumber(coder.Decode(keyInfo.Label)), new BigNumber(signature));
    }
}
