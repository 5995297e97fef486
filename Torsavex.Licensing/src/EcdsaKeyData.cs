/*
 * Three sealed classes each hold one fixed elliptic-curve signature key set behind
 * ISignatureKeyInfo2, one class per key size: 256, 384 and 521 bits. Each constructor builds all
 * of its state once. It decodes an embedded string into a BigNumber and turns it into a byte blob
 * for KeyData, decodes a label, and reads a parameter block that supplies both Info and Options.
 * The properties only return these fields, and KeySize is a constant of the class.
 */
using Torsavex.Licensing;

internal sealed class Ecdsa256KeyData : ISignatureKeyInfo2
{
    private byte[] keyData;
    private IKeyMaterial info;
    private EcDomainParameters options;
    private string label;

    public ECDsaKeySize KeySize => ECDsaKeySize.KeySize256bit;

    public byte[] KeyData => keyData;

    public IKeyMaterial Info => info;

    public EcDomainParameters Options => options;

    public string Label => label;

    public Ecdsa256KeyData()
    {
        keyData = KeyBlobCodec.ToBytes(new BigNumber(StringDecoder.DecodeString("", 63062)));
        label = StringDecoder.DecodeString("", 59665);
        // The block is read once and feeds both Info and the domain parameters, so the two always
        // refer to the same Key.
        EcParameterBlock parts = KeyPartsReader.Read(StringDecoder.DecodeString("", 63697));
        info = parts.Key;
        options = new EcDomainParameters(parts.Key, parts.PartA, parts.PartB, parts.PartC);
    }
}

internal sealed class Ecdsa384KeyData : ISignatureKeyInfo2
{
    private byte[] keyData;
    private IKeyMaterial info;
    private EcDomainParameters options;
    private string label;

    public ECDsaKeySize KeySize => ECDsaKeySize.KeySize384bit;

    public byte[] KeyData => keyData;

    public IKeyMaterial Info => info;

    public EcDomainParameters Options => options;

    public string Label => label;

    public Ecdsa384KeyData()
    {
        // Same order of steps as the 256-bit constructor, using this class's own decoded inputs.
        keyData = KeyBlobCodec.ToBytes(new BigNumber(StringDecoder.DecodeString("", 59344), 16));
        label = StringDecoder.DecodeString("", 61349);
        EcParameterBlock parts = KeyPartsReader.Read(StringDecoder.DecodeString("", 58391));
        info = parts.Key;
        options = new EcDomainParameters(parts.Key, parts.PartA, parts.PartB, parts.PartC);
    }
}

internal sealed class Ecdsa521KeyData : ISignatureKeyInfo2
{
    private byte[] keyData;
    private IKeyMaterial info;
    private EcDomainParameters options;
    private string label;

    public ECDsaKeySize KeySize => ECDsaKeySize.KeySize521bit;

    public byte[] KeyData => keyData;

    public IKeyMaterial Info => info;

    public EcDomainParameters Options => options;

    public string Label => label;

    public Ecdsa521KeyData()
    {
        // Same order of steps as the other constructors, using this class's own decoded inputs.
        keyData = KeyBlobCodec.ToBytes(new BigNumber(StringDecoder.DecodeString("", 60075), 16));
        label = StringDecoder.DecodeString("", 61632);
        EcParameterBlock parts = KeyPartsReader.Read(StringDecoder.DecodeString("", 58806));
        info = parts.Key;
        options = new EcDomainParameters(parts.Key, parts.PartA, parts.PartB, parts.PartC);
    }
}
