/*
 * Keeps an elliptic-curve key pair as two encoded text strings, next to a KeyHolder that carries
 * the curve parameters and does the key generation, signing and verification. Keys reach the
 * object through FromKeys, CreateKeyPair, ImportKeys or the license Read methods. They leave it
 * through ExportKeys (Base64 of the serialized pair), the license Write methods (public key only)
 * and WritePem. Reading a public key replaces the KeyHolder, so KeySize and the PEM curve follow
 * the key that was read. Signing, verifying, exporting and PEM output throw
 * InvalidOperationException until the key text they need is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Torsavex.Licensing
{
    ///<summary>
    ///Provides ECDsa signature validation and verification
    ///</summary>
    public sealed class ECDsaSignature : ISignatureProvider, ILicenseSerializable, ISignatureWriter, ISignatureKeyInfo
    {
        /// <summary>
        /// Base32 text of the public key, or null or empty when none is set; each signing-related
        /// check looks at this text, not at keyHolder.
        /// </summary>
        private string publicKey;
        private string privateKey;
        /// <summary>
        /// Every constructor and SetPublicKey assign this with new, so in this code it is never
        /// null once the object exists.
        /// </summary>
        private KeyHolder keyHolder;
        /// <summary>
        /// Controls whether the license Write methods emit the public key; every constructor sets
        /// it to true.
        /// </summary>
        private bool generateKeyInfo;
        public static ECDsaSignature FromKeys(string publicKey, string privateKey = null)
        {
            // Null or empty publicKey with null privateKey is rejected here; for example,
            // publicKey "" and privateKey null throw on this check.
            if (string.IsNullOrEmpty(publicKey) && privateKey == null)
            {
                throw new ArgumentException(StringResources.DecodeString("", 58100));
            }
            // Reached with publicKey null and privateKey "" (privateKey is not null, so the first
            // check passes), and that case throws here.
            if (string.IsNullOrEmpty(publicKey) && string.IsNullOrEmpty(privateKey))
            {
                throw new ArgumentException(StringResources.DecodeString("", 61350));
            }

            Base32Encoding encoding = new Base32Encoding();
            EcKeyParameters publicParameters = null;
            if (string.IsNullOrEmpty(publicKey) == false)
            {
                publicParameters = EcKeyConverter.FromPublicKey(encoding.Decode(publicKey));
            }
            EcKeyParameters privateParameters = null;
            if (string.IsNullOrEmpty(privateKey) == false)
            {
                privateParameters = EcKeyConverter.FromPrivateKey(encoding.Decode(privateKey));
            }
            // When both keys are given, their decoded sizes must agree; a 256-bit private key with
            // a 384-bit public key throws.
            if (privateParameters != null && publicParameters != null)
            {
                if (privateParameters.KeySize != publicParameters.KeySize)
                {
                    throw new ArgumentException(StringResources.DecodeString("", 63640));
                }
            }
            // The private key's parameters win when both are present; otherwise the public key's
            // are used.
            EcKeyParameters parameters = privateParameters != null ? privateParameters : publicParameters;

            // The original strings are stored as given, not re-encoded from the decoded
            // parameters.
            ECDsaSignature signature = new ECDsaSignature(parameters)
            {
                PublicKey = publicKey,
                PrivateKey = privateKey
            };

            return signature;
        }

        public ECDsaKeySize KeySize
        {
            get { return keyHolder.Parameters.KeySize; }
        }

        public string PublicKey
        {
            get { return publicKey; }
            internal set { publicKey = value; }
        }

        public string PrivateKey
        {
            get { return privateKey; }
            internal set { privateKey = value; }
        }

        public bool GenerateKeyInfo
        {
            get { return generateKeyInfo; }
            set { generateKeyInfo = value; }
        }

        public bool HasKeySize
        {
            // Since keyHolder is always assigned in this class, this returns true on every
            // instance built here.
            get { return keyHolder != null ; }
        }

        int ISignatureKeyInfo.KeySize
        {
            get
            {
                // Returns the size in bits for a known enum value, -1 for any other value, and 0
                // only when keyHolder is null.
                if (keyHolder != null)
                {
                    ECDsaKeySize keySize = keyHolder.Parameters.KeySize;
                    switch (keySize)
                    {
                        case ECDsaKeySize.KeySize112bit:
                            return 112;
                        case ECDsaKeySize.KeySize192bit:
                            return 192;
                        case ECDsaKeySize.KeySize256bit:
                            return 256;
                        case ECDsaKeySize.KeySize384bit:
                            return 384;
                        case ECDsaKeySize.KeySize521bit:
                            return 521;
                    }
                    return -1;
                }
                return 0;
            }
        }

        public bool HasPublicKey
        {
            // Null and empty strings both count as no key, which matches the checks in SignData,
            // VerifyData and the Ensure methods.
            get { return !string.IsNullOrEmpty(PublicKey); }
        }

        public bool HasPrivateKey
        {
            get { return !string.IsNullOrEmpty(PrivateKey); }
        }

        internal KeyHolder InternalKeyMaterial
        {
            get { return keyHolder; }
        }

        ///<summary>
        ///Creates an instance of a ECDsaSignature
        ///</summary>       
        public ECDsaSignature()
            : this(ECDsaKeySize.KeySize112bit)
        {
        }

        ///<summary>
        ///Creates an instance of a ECDsaSignature
        ///</summary>
        ///<param name="keySize">Key size</param>
        public ECDsaSignature(ECDsaKeySize keySize)
        {
            keyHolder = new KeyHolder(EcKeyConverter.FromKeySize(keySize));
            GenerateKeyInfo = true;

        }

        ///<summary>
        ///Creates an instance of an ECDsaSignature
        ///</summary>
        ///<param name="sz">Keyblob</param>        
        private ECDsaSignature(EcKeyParameters sz)
        {
            keyHolder = new KeyHolder(sz);
            GenerateKeyInfo = true;
        }


        ///<summary>
        ///Exports the key as a base64 encoded string
        ///</summary>
        ///<param name="publicKeyOnly">True to export the public key only</param>
        public string ExportKeys(bool publicKeyOnly)
        {
            KeyPairText keyPair = new KeyPairText();
            // The public key is required even for a full export, so exporting the private key
            // needs both keys set.
            EnsurePublicKey();
            if (publicKeyOnly == false)
            {
                EnsurePrivateKey();
                keyPair.PrivateKey = PrivateKey;
            }
            keyPair.PublicKey = PublicKey;
            // The pair is turned into bytes by keyHolder and then Base64-encoded; ImportKeys
            // reverses these two steps.
            return Convert.ToBase64String(keyHolder.Serialize(keyPair));
        }

        ///<summary>
        ///Sets the key from an import string
        ///</summary>
        ///<param name="key">Exported key</param>
        ///<exception cref="InvalidOperationException">When the key could not be parsed</exception>
        public void ImportKeys(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringResources.DecodeString("", 59406));
            }
            // A failure in either Base64 decoding or deserializing becomes the same
            // InvalidOperationException, and the inner exception is dropped.
            try
            {
                byte[] data = Convert.FromBase64String(key);
                KeyPairText keyPair = keyHolder.Deserialize(data);
                // keyHolder is not replaced here, so the imported keys are used with the
                // parameters already held; PrivateKey may become null for a public-only export.
                publicKey = keyPair.PublicKey;
                privateKey = keyPair.PrivateKey;
            }
            catch (Exception)
            {
                throw new InvalidOperationException(StringResources.DecodeString("", 62625));
            }

        }

        #region Interface implementations

        public string AlgorithmName
        {
            get { return StringResources.DecodeString("", 60910); }
        }

        public void CreateKeyPair()
        {
            // New keys use the current holder's parameters; after the parameterless constructor
            // that is the 112-bit size.
            KeyPairText keyPair = keyHolder.GenerateKeyPair();
            PublicKey = keyPair.PublicKey;
            PrivateKey = keyPair.PrivateKey;
        }

        public byte[] SignData(byte[] data)
        {
            string key = PrivateKey;
            if (string.IsNullOrEmpty(key) == true)
            {
                throw new InvalidOperationException(StringResources.DecodeString("", 61686));
            }
            // The key text is passed on every call rather than being cached inside the holder.
            return keyHolder.Sign(key, data);

        }

        public bool VerifyData(byte[] data, byte[] signature)
        {
            string key = PublicKey;
            if (string.IsNullOrEmpty(key) == true)
            {
                throw new InvalidOperationException(StringResources.DecodeString("", 60284));
            }
            return keyHolder.Verify(key, data, signature);

        }

        void ILicenseSerializable.Read(object context)
        {
            XmlReader xmlReader = context as XmlReader;
            if (xmlReader != null)
            {
                Read(xmlReader);
                return;
            }
            // A context that is neither an XmlReader nor a BinaryReader is ignored without error.
            if (context is BinaryReader)
            {
                Read((BinaryReader)context);
            }
        }

        private void Read(BinaryReader reader)
        {
            string key = reader.ReadString();
            // Write(BinaryWriter) stores an empty string for no key, so an empty value leaves the
            // current keyHolder and public key in place.
            if (key.Length > 0)
            {
                SetPublicKey(key);
            }
        }

        private void Read(XmlReader reader)
        {
            string key = null;
            // Reads to the end of the reader; a later matching element overwrites a value taken
            // from an earlier one.
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (reader.Name == StringResources.DecodeString("", 61465))
                {
                    // Steps from the element start onto its content before reading the text.
                    if (reader.Read() == false)
                    {
                        continue;
                    }
                    key = reader.ReadContentAsString();
                    // Goes through SetPublicKey so keyHolder is rebuilt for the size of the key
                    // read, unlike the private key below, which is stored as raw text.
                    SetPublicKey(key);
                    continue;
                }
                if (reader.Name == StringResources.DecodeString("", 62613))
                {
                    if (reader.Read() == false)
                    {
                        continue;
                    }
                    privateKey = reader.ReadContentAsString();
                }
            }
        }

        void ILicenseSerializable.Write(object context)
        {
            XmlWriter xmlWriter = context as XmlWriter;
            if (xmlWriter != null)
            {
                Write(xmlWriter);
                return;
            }
            if (context is BinaryWriter)
            {
                Write((BinaryWriter)context);
            }
        }

        private void Write(BinaryWriter writer)
        {
            string key = PublicKey;
            // Null is replaced by an empty string, so a string is always written.
            if (key == null)
            {
                key = string.Empty;
            }
            if (GenerateKeyInfo == true)
            {
                // Exactly one string is written on every path, which keeps the binary layout fixed
                // for Read(BinaryReader).
                writer.Write(key);
                return;
            }
            writer.Write(string.Empty);
        }

        private void Write(XmlWriter writer)
        {
            // Unlike the binary form, the XML form writes nothing at all when key info is turned
            // off or the key is empty.
            if (GenerateKeyInfo == false)
            {
                return;
            }
            string key = PublicKey;
            if (KeyValidator.IsNullOrEmpty(key) == false)
            {
                writer.WriteElementString(StringResources.DecodeString("", 60262), key);
            }
        }

        public void WritePem(string path, bool publicKeyOnly)
        {
            if (path == null)
            {
                throw new ArgumentNullException(StringResources.DecodeString("", 59790));
            }
            // StreamWriter(path) creates the file or overwrites an existing one.
            using (StreamWriter writer = new StreamWriter(path))
            {
                WritePemTo(writer, publicKeyOnly);
            }
        }

        public void WritePem(Stream stream, bool publicKeyOnly)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(StringResources.DecodeString("", 60731));
            }
            // Disposing the StreamWriter also closes the caller's stream, so it cannot be used
            // after this call.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                WritePemTo(writer, publicKeyOnly);
            }
        }

        private void WritePemTo(TextWriter writer, bool publicKeyOnly)
        {
            Base32Encoding encoding = new Base32Encoding();

            PemWriter pemWriter = new PemWriter(writer);
            if (publicKeyOnly == true)
            {
                // The public key text is Base32-decoded into a point on the held curve and paired
                // with the held domain, so the key must belong to that curve.
                EnsurePublicKey();
                EcKeyParameters publicKeyParameters = InternalKeyMaterial.Parameters;
                PublicKeyParameters publicParameters = new PublicKeyParameters(publicKeyParameters.Curve.DecodePoint(encoding.Decode(PublicKey)), publicKeyParameters.Domain);
                pemWriter.WriteObject(new PemObject(publicParameters));
                return;
            }
            // Only the private key is checked on this path; the public key may be absent when
            // writing a private PEM.
            EnsurePrivateKey();
            EcKeyParameters privateKeyParameters = InternalKeyMaterial.Parameters;
            PrivateKeyParameters privateParameters = new PrivateKeyParameters(new PrivateKeyData(encoding.Decode(PrivateKey)), privateKeyParameters.Domain);
            pemWriter.WriteObject(new PemObject(privateParameters));
        }

        private void SetPublicKey(string key)
        {
            Base32Encoding encoding = new Base32Encoding();
            // Decoding the key sets both the parameters and the key size; an undecodable string
            // throws before publicKey is changed.
            keyHolder = new KeyHolder(EcKeyConverter.FromPublicKey(encoding.Decode(key)));
            publicKey = key;

        }

        private void EnsurePublicKey()
        {
            if (string.IsNullOrEmpty(PublicKey) == true)
            {
                throw new InvalidOperationException(StringResources.DecodeString("", 58262));
            }
        }

        private void EnsurePrivateKey()
        {
            if (string.IsNullOrEmpty(PrivateKey) == true)
            {
                throw new InvalidOperationException(StringResources.DecodeString("", 58146));
            }
        }

        #endregion


    }
}
