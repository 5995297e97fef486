/*
 * Two sealed providers implement ISignatureKeyInfo2 for the 112-bit and 192-bit ECDsa key sizes.
 * Each builds its key bytes, label and elliptic-curve domain parameters once, in its constructor,
 * and then only exposes them through read-only properties. The 112-bit provider assembles its
 * curve from separate values, while the 192-bit provider reads the curve, generator, order and
 * cofactor as one block through KeyPartsReader.
 */
using Torsavex.Licensing;

internal sealed class EcdsaKeySize112Provider : ISignatureKeyInfo2
{
    #region -- Private variables --

    private readonly byte[] _keyData;
    private readonly IKeyMaterial _info;
    private readonly EcDomainParameters _options;
    private readonly string _label;

    #endregion

    #region -- Properties --

    public ECDsaKeySize KeySize => ECDsaKeySize.KeySize112bit;

    public byte[] KeyData => _keyData;

    public IKeyMaterial Info => _info;

    public EcDomainParameters Options => _options;

    public string Label => _label;

    #endregion

    #region -- Constructors --

    public EcdsaKeySize112Provider()
    {
        // The key number is parsed without a radix argument, unlike the hex curve values below,
        // and KeyBlobCodec then turns it into the byte array returned by KeyData.
        _keyData = KeyBlobCodec.ToByteArray(new BigNumber(StringDecoder.DecodeString("", 58110)));
        _label = StringDecoder.DecodeString("", 61899);

        // The prime, both coefficients and the order are parsed as base-16 numbers.
        var prime = new BigNumber(StringDecoder.DecodeString("", 59341), 16);
        var coefficientA = new BigNumber(StringDecoder.DecodeString("", 61891), 16);
        var coefficientB = new BigNumber(StringDecoder.DecodeString("", 63246), 16);
        var order = new BigNumber(StringDecoder.DecodeString("", 58829), 16);

        _info = new EcKeyMaterial(prime, coefficientA, coefficientB);
        // The base point is decoded against the curve, so _info must be assigned before this line.
        MergeState basePoint = _info.DecodePoint(ByteDecoder.Decode(StringDecoder.DecodeString("", 63729)));
        // No cofactor is passed here, unlike in the 192-bit provider.
        _options = new EcDomainParameters(_info, basePoint, order);
    }

    #endregion
}

internal sealed class EcdsaKeySize192Provider : ISignatureKeyInfo2
{
    #region -- Private variables --

    private readonly byte[] _keyData;
    private readonly IKeyMaterial _info;
    private readonly EcDomainParameters _options;
    private readonly string _label;

    #endregion

    #region -- Properties --

    public ECDsaKeySize KeySize => ECDsaKeySize.KeySize192bit;

    public byte[] KeyData => _keyData;

    public IKeyMaterial Info => _info;

    public EcDomainParameters Options => _options;

    public string Label => _label;

    #endregion

    #region -- Constructors --

    public EcdsaKeySize192Provider()
    {
        _keyData = KeyBlobCodec.ToByteArray(new BigNumber(StringDecoder.DecodeString("", 61741)));
        _label = StringDecoder.DecodeString("", 63374);

        // One parsed block supplies all four domain values, so they come from the same source.
        EcParameterBlock parameters = KeyPartsReader.Read(StringDecoder.DecodeString("", 63737));
        _info = parameters.Curve;
        _options = new EcDomainParameters(parameters.Curve, parameters.Generator, parameters.Order, parameters.Cofactor);
    }

    #endregion
}
