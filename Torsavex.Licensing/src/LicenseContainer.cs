using System;
using System.IO;
using Torsavex.Licensing;

sealed class LicenseContainer
{
    private RandomSource _random;
    private ISignatureKeyInfo2 _data;

    public ISignatureKeyInfo2 Data { get { return _data; } }

    public LicenseContainer(ISignatureKeyInfo2 data)
    {
        _random = new RandomSource();
        _data = data;
    }

    public byte[] ToBytes(NameValuePair pair)
    {
        using (MemoryStream st = new MemoryStream())
        using (BinaryWriter bw = new BinaryWriter(st))
        {
            bw.Write((Int16)_data.KeySize);

            var coder = new Base32Encoding();

            var b = coder.Decode(pair.Name);

            bw.Write(b.Length);

            bw.Write(b);

            if (!string.IsNullOrEmpty(pair.Value))
            {
                var c = coder.Decode(pair.Value);

                bw.Write(c.Length);
                bw.Write(c);
            }

            return st.ToArray();
        }
    }

    public NameValuePair FromBytes(byte[] buf)
    {
        NameValuePair global = default(NameValuePair);

        using (MemoryStream mem = new MemoryStream(buf))
        using (BinaryReader reader = new BinaryReader(mem))
        {
            var size = (ECDsaKeySize)reader.ReadInt16();

            _data = SignatureProviderFactory.CreateForKeySize(size);

            var lenb = reader.ReadInt32();
            var b = new byte[lenb];
            reader.Read(b, 0, lenb);

            var encoding = new Base32Encoding();
            global.Name = encoding.Encode(b);

            if (mem.Position < buf.Length)
            {
                var lenc = reader.ReadInt32();
                var c = new byte[lenc];
                reader.Read(c, 0, lenc);

                global.Value = encoding.Encode(c);
            }
        }

        return global;
    }

    public NameValuePair Sign()
    {
        var generator = new KeyGenerator();
        var binding = new DerivedBinding(_data.Options, _random);

        generator.Init(binding);

        var keyPair = generator.GenerateKeyPair();

        NameValuePair format = default(NameValuePair);
        Base32Encoding encoding = new Base32Encoding();

        var publicKey = (EcPublicKey)keyPair.Public;
        format.Value = encoding.Encode(publicKey.Scalar.ToByteArrayUnsigned());

        var privateKey = (EcPrivateKey)keyPair.Private;
        format.Name = encoding.Encode(privateKey.Point.GetEncoded());

        return format;
    }

    public byte[] ExtractPayload(string msg, byte[] secret)
    {

        if (msg == null)
        {
            throw new ArgumentNullException();
        }
        if (msg.Length == 0)
        {
            throw new ArgumentException();
        }

        var coder = new Base32Encoding();

        var key = new EcPublicKey(new BigNumber(coder.Decode(msg)), _data.Options);

        var random = FixedBytesRandom.Combine(new byte[][] { _data.KeyData });

        var point = new BindingPair(key, random);

        var signer = new SignatureVerifier();

        signer.Init(true, point);

        var sha1 = new DigestAccumulator();

        sha1.BlockUpdate(secret, 0, secret.Length);

        var hash = new byte[20];

        sha1.DoFinal(hash, 0);

        var sig = signer.GenerateSignature(hash);

        if (coder.Encode(sig[0].ToByteArrayUnsigned()) != _data.Label)
        {
            throw new InvalidOperationException();
        }

        return sig[1].ToByteArrayUnsigned();
    }

    public bool VerifySignature(string msg, byte[] data, byte[] signature)
    {

        if (msg == null)
        {
            throw new ArgumentNullException();
        }

        if (msg.Length == 0)
        {
            throw new ArgumentException();
        }

        if (data == null)
        {
            throw new ArgumentNullException();
        }

        if (signature == null)
        {
            throw new ArgumentNullException();
        }

        Base32Encoding coder = new Base32Encoding();
        var point = new EcPrivateKey(_data.Info.DecodePoint(coder.Decode(msg)), _data.Options);

        var verifier = new SignatureVerifier();

        verifier.Init(false, point);

        var sha1 = new DigestAccumulator();

        sha1.BlockUpdate(data, 0, data.Length);

        var hash = new byte[20];

        sha1.DoFinal(hash, 0);

        return verifier.VerifySignature(hash, new BigNumber(coder.Decode(_data.Label)), new BigNumber(signature));
    }
}
