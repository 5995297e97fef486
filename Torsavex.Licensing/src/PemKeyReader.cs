/*
 * Turns successive PEM blocks from a text reader into key objects. ReadKeyObject pulls one block
 * from the base reader and dispatches on its type string: it returns a public key on its own, or
 * for private-key blocks an AgreementResult holding both halves. Private-key blocks are parsed as
 * an ASN.1 sequence and handled according to the prefix of their type. Callers loop on
 * ReadKeyObject until it returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads public keys and key pairs from PEM blocks
/// </summary>
internal sealed class PemKeyReader : PemTokenReaderBase
{
    public PemKeyReader(TextReader reader) : base(reader)
    {
    }

    /// <summary>
    /// Reads the next key object, or returns null at the end of the input
    /// </summary>
    public object ReadKeyObject()
    {
        // Returns null once the input holds no further block, which ends the caller's loop.
        MergeWorker pemObject = ReadPemObject();

        if (pemObject == null)
            return null;

        // Type strings ending with this suffix are private-key blocks; this check runs first, so
        // those types never reach the exact matches below.
        if (pemObject.Type.EndsWith(StringDecoder.DecodeString("", 59931)))
            return ReadPrivateKey(pemObject);

        string type = pemObject.Type;

        if (type == StringDecoder.DecodeString("", 60590))
            return ReadPublicKey(pemObject);

        if (type == StringDecoder.DecodeString("", 60828))
            return ReadPublicKeyStructure(pemObject);

        // Any other type is an error rather than being skipped, so one unknown block stops the
        // caller's whole read.
        throw new IOException(StringDecoder.DecodeString("", 59098) + pemObject.Type);
    }

    private KeyParams ReadPublicKeyStructure(MergeWorker pemObject)
    {
        EcPoint point = EcPoint.GetInstance(Asn1Parser.FromByteArray(pemObject.Content));
        return new BaseKey(false, point.Modulus, point.Exponent);
    }

    private KeyParams ReadPublicKey(MergeWorker pemObject)
    {
        return EcKeyFactory.CreatePublicKey(pemObject.Content);
    }

    private object ReadPrivateKey(MergeWorker pemObject)
    {
        // The prefix left after removing the suffix selects the parsing branch, and an empty
        // prefix takes the generic path at the end.
        string keyType = pemObject.Type.Substring(0, pemObject.Type.Length - StringDecoder.DecodeString("", 60761).Length).Trim();
        byte[] content = pemObject.Content;
        IDictionary fields = new Dictionary<object, object>();

        // Headers go into a non-generic dictionary, so a missing name reads as null instead of
        // throwing, and a repeated name keeps its last value.
        foreach (PemEntry entry in pemObject.Headers)
            fields[entry.Name] = entry.Value;

        // This check sits outside the try block, so its NotSupportedException reaches the caller
        // unwrapped.
        if ((string)fields[StringDecoder.DecodeString("", 58872)] == StringDecoder.DecodeString("", 57840))
            throw new NotSupportedException(StringDecoder.DecodeString("", 59814));

        try
        {
            RsaPrivateKeyStructure sequence = (RsaPrivateKeyStructure)Asn1Parser.FromByteArray(content);

            if (keyType == StringDecoder.DecodeString("", 58269))
            {
                // Nine elements match the PKCS#1 private key layout: version, modulus, public and
                // private exponents, two primes, two prime exponents and the coefficient.
                if (sequence.Count != 9)
                    throw new InvalidOperationException(StringDecoder.DecodeString("", 58740));

                RsaPrivateKeyReader rsaReader = new RsaPrivateKeyReader(sequence);
                KeyParams publicKey = new BaseKey(false, rsaReader.Modulus, rsaReader.PublicExponent);
                KeyParams privateKey = new CompositeKey(rsaReader.Modulus, rsaReader.PublicExponent, rsaReader.PrivateExponent,
                    rsaReader.Prime1, rsaReader.Prime2, rsaReader.Exponent1, rsaReader.Exponent2, rsaReader.Coefficient);
                return new AgreementResult(publicKey, privateKey);
            }

            if (keyType == StringDecoder.DecodeString("", 59042))
            {
                Asn1Reader reader = new Asn1Reader(sequence);
                PrivateKeyInfo info = new PrivateKeyInfo(LiteralPool.Fragment07, (KeyNode)reader.GetParameters());
                KeyParams privateKey = KeyPairFactory.CreatePrivateKey(new KeyEnvelope(info, reader.GetPrivateKey()));
                BinaryField publicKeyField = reader.GetPublicKey();
                KeyParams publicKey;

                // When the block embeds no public key, the public key is derived from the private
                // key instead.
                if (publicKeyField != null)
                    publicKey = EcKeyFactory.CreatePublicKeyFromInfo(new PrivateKeyData(info, publicKeyField.GetBytes()));
                else
                    publicKey = KeyGenerator.DerivePublicKey((EcPublicKey)privateKey);

                return new AgreementResult(publicKey, privateKey);
            }

            // With no prefix, the whole sequence is read as a key envelope and only a private key
            // comes back, not a pair.
            if (keyType.Length == 0)
                return KeyPairFactory.CreatePrivateKey(KeyEnvelope.GetInstance(sequence));

            throw new ArgumentException(StringDecoder.DecodeString("", 58568) + keyType, StringDecoder.DecodeString("", 58640));
        }
        catch (IOException)
        {
            // IOExceptions pass through unchanged, while every other failure, including the
            // ArgumentException above, is wrapped with the key type and the full exception text.
            throw;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(StringDecoder.DecodeString("", 57556) + keyType + StringDecoder.DecodeString("", 61657) + ex.ToString());
        }
    }
}
