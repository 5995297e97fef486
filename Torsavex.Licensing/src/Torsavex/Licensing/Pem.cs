/*
 * Builds a signature provider from PEM text read from a file path or a stream. Both public
 * overloads wrap the source in a StreamReader and pass it to the private overload. That overload
 * reads key objects through PemKeyReader and picks an ECDsaSignature or RSASignature from the key
 * classes it finds. A key pair takes precedence over a standalone public key.
 */
using System;
using System.IO;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Provides assistance in reading PEM files
    /// </summary>
    public static class Pem
    {
        /// <summary>
        /// Reads a Signature PEM file from a file
        /// </summary>
        public static ISignatureProvider ReadSignature(string fileName)
        {
            // The reader owns the opened file stream, so disposing it closes the file even if
            // parsing throws.
            using (var sr = new StreamReader(File.OpenRead(fileName)))
            {
                return ReadSignature(sr);
            }
        }

        /// <summary>
        /// Reads a Signature PEM file from a stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static ISignatureProvider ReadSignature(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream.
            using (var sr = new StreamReader(stream))
            {
                return ReadSignature(sr);
            }
        }

        private static ISignatureProvider ReadSignature(TextReader sr)
        {
            KeyParams publicKey = null;
            AgreementResult keyPair = null;

            PemKeyReader pr = new PemKeyReader(sr);
            object keyObject;

            // Each later standalone key replaces the earlier one, and the first key pair stops the
            // loop, so blocks after it are never read.
            while ((keyObject = pr.ReadKeyObject()) != null)
            {
                if (keyObject is KeyParams)
                    publicKey = (KeyParams)keyObject;
                else if (keyObject is AgreementResult)
                {
                    keyPair = (AgreementResult)keyObject;
                    break;
                }
            }

            if (keyPair != null)
            {
                if (keyPair.Private is PrivateKeyParameters && keyPair.Public is PublicKeyParameters)
                {
                    Base32Encoding base32 = new Base32Encoding();
                    // The EC private scalar and the encoded public point are each turned into
                    // Base32 text, the form ECDsaSignature.FromKeys takes, with the public key
                    // passed first.
                    string pkey = base32.Encode(((PrivateKeyParameters)keyPair.Private).D.ToByteArrayUnsigned());
                    string rKey = base32.Encode(((PublicKeyParameters)keyPair.Public).Q.GetEncoded());
                    return ECDsaSignature.FromKeys(rKey, pkey);
                }

                // An RSA pair uses the full private components when they are present, otherwise it
                // uses only the public half.
                if (keyPair.Private is CompositeKey)
                    return new RSASignature(new RSASignature.KeyMaterial((CompositeKey)keyPair.Private));

                if (keyPair.Public is BaseKey)
                    return new RSASignature(new RSASignature.KeyMaterial((BaseKey)keyPair.Public));

                throw new NotSupportedException(StringResources.DecodeString("", 57530));
            }

            // This is reached only when no pair was found, so input with no key blocks at all
            // fails here.
            if (publicKey == null)
                throw new InvalidOperationException(StringResources.DecodeString("", 61444));

            if (publicKey is PublicKeyParameters)
            {
                Base32Encoding base32 = new Base32Encoding();
                string rKey = base32.Encode(((PublicKeyParameters)publicKey).Q.GetEncoded());
                // A null private key gives a provider built from the public point alone.
                return ECDsaSignature.FromKeys(rKey, null);
            }

            if (publicKey is BaseKey)
                return new RSASignature(new RSASignature.KeyMaterial((BaseKey)publicKey));

            throw new NotSupportedException(StringResources.DecodeString("", 57530));
        }
    }
}
