using System;
using System.IO;
using System.Security.Cryptography;using System.Runtime.Serialization;using System.Diagnostics;	using System.Xml;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Class for handling RSA signatures.
	/// </summary>
	public sealed class RSASignature :
			ISignatureProvider,
			ILicenseSerializable,
			ISignatureWriter,
			IRSAKeys,
			ISignatureKeyInfo
	{
		#region KeyMaterial class

		internal sealed class KeyMaterial
		{
			public BaseKey PublicKey;
			public CompositeKey PrivateKey;

			public KeyMaterial(AgreementResult pair)
			{
				PublicKey = (BaseKey)pair.Public;
				PrivateKey = (CompositeKey)pair.Private;
			}

			public KeyMaterial(CompositeKey key)
			{
				PublicKey = new BaseKey(false, key.Modulus, key.Primary);
				PrivateKey = key;
			}

			public KeyMaterial(BaseKey key)
			{
				PublicKey = key;
			}

			public int GetKeySize()
			{
				BigNumber modulus = null;
				if (PrivateKey != null)
					modulus = PrivateKey.Modulus;
				else if (PublicKey != null)
					modulus = PublicKey.Modulus;
				return modulus.BitLength;
			}
		}
		#endregion

		#region Members

		private Int32 _keySize;
		private KeyMaterial _key;
		private Boolean _generateKeyInfo;
		#endregion

		#region Properties

		/// <summary>
		/// Gets whether the key size can be changed.
		/// </summary>
		public bool HasKeySize { get { return true; } }

		/// <summary>
		/// Gets or sets the key size.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException"/>
		public Int32 KeySize
		{
			get { return _keySize; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				_keySize = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to generate key information.
		/// </summary>
		public Boolean GenerateKeyInfo
		{
			get { return _generateKeyInfo; }
			set { _generateKeyInfo = value; }
		}
		#endregion

		#region Static members

		/// <summary>
		/// Creates a new <see cref="RSASignature"/> instance from a single
		/// text which represents either public or public/private key.
		/// </summary>
		/// <param name="rsaKey"></param>
		public static RSASignature FromKeys(string rsaKey)
		{
			RSASignature result = new RSASignature();
			result.ImportKeys(rsaKey);
			return result;
		}

		/// <summary>
		/// Creates a new <see cref="RSASignature"/> from the strong name public key blob.
		/// </summary>
		/// <param name="publicKey"></param>
		public static RSASignature FromStrongNamePublicKey(byte[] publicKey)
		{
			if (publicKey == null)
				throw new ArgumentNullException("publicKey");

			LicenseBlob parser = new LicenseBlob(publicKey);
			return new RSASignature(new KeyMaterial(
					new BaseKey(
						false, new BigNumber(1, parser.Data), new BigNumber(1, parser.Key))));
		}
		/// <summary>
		/// Creates a new <see cref="RSASignature"/> instance from raw data.
		/// </summary>
		/// <param name="keyData">Key file raw data.</param>
		/// <param name="password">Key file password.</param>
		public static RSASignature CreateFromRawData(byte[] keyData, String password = null)
		{
			if (keyData == null)
				throw new ArgumentNullException("keyData");

			return new RSASignature(RsaKeyBlob.LoadFromPfxBytes(keyData, password).ToRsa());
		}
		#endregion

        #region Constructor

        /// <summary>
        /// Constructs a new instance of RSASignature.
        /// </summary>
        /// <param name="rsa">RSA crypto service provider.</param>
        public RSASignature(RSA rsa)
		{
			ImportRSA(rsa);
		}
		/// <summary>
		/// Constructs a new instance of RSASignature.
		/// </summary>
		/// <param name="rsa">RSA crypto service provider.</param>
		/// <param name="generateKeyInfo">A value indicating whether to
		/// generate information about the public key.</param>
		public RSASignature(RSA rsa, Boolean generateKeyInfo) : this(rsa)
		{
			GenerateKeyInfo = generateKeyInfo;
		}
		/// <summary>
		/// Constructs a new instance of RSASignature.
		/// </summary>
		/// <param name="keySize"></param>
		public RSASignature(Int32 keySize)
		{
			if (keySize < 0)
				throw new ArgumentOutOfRangeException("keySize");
			_keySize = keySize;
			_generateKeyInfo = true;
		}
		/// <summary>
		/// Constructs a new instance of RSASignature.
		/// </summary>
		public RSASignature() : this(1024)
		{
		}

		internal RSASignature(KeyMaterial pair)
		{
			if (pair == null)
				throw new ArgumentNullException("pair");
			_key = pair;
			_keySize = pair.GetKeySize();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gets the name of the algorithm.
		/// </summary>
		public String AlgorithmName
		{
			get { return "RSA"; }
		}
		/// <summary>
		/// Creates a new RSA key pair.
		/// </summary>
		public void CreateKeyPair()
		{
			KeyGenerationParameters parameters;
			KeyPairGenerator generator = new KeyPairGenerator();
			parameters = new KeyGenerationParameters(BigNumber.ValueOf(3L), new RandomSource(), _keySize, 25);
			generator.Init(parameters);
			_key = new KeyMaterial(generator.GenerateKeyPair());
		}
		/// <summary>
		/// Takes data and creates a signature of the data.
		/// </summary>
		/// <param name="data">Data to sign.</param>
		/// <returns>Returns the data signature.</returns>
		/// <exception cref="InvalidOperationException"/>
		public Byte[] SignData(Byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (_key == null || _key.PrivateKey == null)
				throw new InvalidOperationException("Invalid private key.");

			RsaSigner formatter =
				new RsaSigner(new DigestAccumulator());
			formatter.Init(true, _key.PrivateKey);
			formatter.BlockUpdate(data, 0, data.Length);
			return formatter.GenerateSignature();
		}
		/// <summary>
		/// Verifies that the data signature is valid.
		/// </summary>
		/// <param name="data">Data to verify.</param>
		/// <param name="signature">Data signature.</param>
		/// <returns>Returns true if the data signature is valid.</returns>
		/// <exception cref="InvalidOperationException"/>
		public Boolean VerifyData(Byte[] data, Byte[] signature)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (signature == null)
				throw new ArgumentNullException("signature");
			if (_key == null || _key.PublicKey == null)
				throw new InvalidOperationException("Invalid public key.");

			RsaSigner deformatter =
				new RsaSigner(new DigestAccumulator());
			deformatter.Init(false, _key.PublicKey);
			deformatter.BlockUpdate(data, 0, data.Length);
			return deformatter.VerifySignature(signature);
		}
		#endregion

		#region ILicenseSerializable implementation

		void ILicenseSerializable.Read(object context)
		{
			XmlReader xr = context as XmlReader;
			if (xr != null)
			{
				ReadFromXml((XmlReader)context);
				return;
			}
			if (context is BinaryReader)
			{
				ReadFromBinary((BinaryReader)context);
				return;
			}
		}
		private void ReadFromBinary(BinaryReader br)
		{
		    Int32 size = br.ReadInt32();
		    if (size > 0)
		    {
		        Byte[] data = br.ReadBytes(size);
		        if (!HasPublicKey)
		            SetPublicKeyData(data);
		    }
		}
		private void ReadFromXml(XmlReader xr)
		{
		    while (xr.Read())
		    {
		        if (xr.NodeType == XmlNodeType.Element && xr.Name == "KeyInfo")
		        {
		            Byte[] data = Convert.FromBase64String(xr.ReadElementContentAsString());
		            if (!HasPublicKey)
		                SetPublicKeyData(data);
		        }
		    }
		}
		void ILicenseSerializable.Write(object context)
		{
			XmlWriter xw = context as XmlWriter;
			if (xw != null)
			{
				WriteToXml((XmlWriter)context);
				return;
			}
			if (context is BinaryWriter)
			{
				WriteToBinary((BinaryWriter)context);
				return;
			}
		}
		private void WriteToBinary(BinaryWriter bw)
		{
		    if (GenerateKeyInfo)
		    {
		        Byte[] kp = GetKeyData(true);
		        bw.Write(kp.Length);
		        bw.Write(kp);
		    }
		    else
		        bw.Write(0);
		}
		private void WriteToXml(XmlWriter xw)
		{
		    if (GenerateKeyInfo)
		    {
		        Byte[] kp = GetKeyData(true);
		        xw.WriteElementString("KeyInfo", Convert.ToBase64String(kp));
		    }
		}
		#endregion

		#region ISignatureWriter implementation

		/// <summary>
		/// Writes the RSA key to a file in PEM format.
		/// </summary>
		/// <param name="path">Path to write to.</param>
		/// <param name="publicKeyOnly">Whether to write public key only.</param>
		public void WritePem(String path, Boolean publicKeyOnly)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (path.Length == 0)
				throw new ArgumentException("Cannot be empty.", "path");

			using (StreamWriter sw = new StreamWriter(path))
			{
				WritePem(sw, publicKeyOnly);
			}
		}
		/// <summary>
		/// Writes the RSA key to a stream in PEM format.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		/// <param name="publicKeyOnly"></param>
		public void WritePem(Stream stream, Boolean publicKeyOnly)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			using (StreamWriter sw = new StreamWriter(stream))
			{
				WritePem(sw, publicKeyOnly);
			}
		}
		private void WritePem(TextWriter tw, Boolean publicKeyOnly)
		{
			PemWriter pw = new PemWriter(tw);
			if (publicKeyOnly)
				pw.WriteObject(new PemObject(_key.PublicKey));
			else
				pw.WriteObject(new PemObject(_key.PrivateKey));
		}
		#endregion

		#region IRSAKeys implementation

		/// <summary>
		/// Exports RSA keys as Base64 string.
		/// </summary>
		/// <param name="publicKeyOnly">Whether to export the public key only.</param>
		public String ExportKeys(bool publicKeyOnly)
		{
			return Convert.ToBase64String(GetKeyData(publicKeyOnly));
		}
		/// <summary>
		/// Imports RSA key from Base64 string.
		/// </summary>
		/// <param name="rsaKey">RSA key as string.</param>
		public void ImportKeys(string rsaKey)
		{
			if (rsaKey == null)
				throw new ArgumentNullException("rsaKey");
			try
			{
				Byte[] data = Convert.FromBase64String(rsaKey);
				SetKeyData(data);
			}
			catch (Exception)
			{
				throw new InvalidOperationException("Failed to import RSA key.");
			}
		}
		/// <summary>
		/// Imports RSA key from RSACryptoProvider.
		/// </summary>
		/// <param name="rsa">RSA crypto service provider.</param>
		public void ImportRSA(RSA rsa)
		{
			if (rsa == null)
				throw new ArgumentNullException("rsa");
			try
			{
				_key = new KeyMaterial(PemParser.GetKeyPair(rsa));
			}
			catch (CryptographicException)
			{
				_key = new KeyMaterial(PemParser.GetPublicKey(rsa));
			}
			_keySize = rsa.KeySize;
		}
		/// <summary>
		/// Gets RSA key.
		/// </summary>
		/// <returns>Returns RSA key.</returns>
		/// <exception cref="InvalidOperationException"/>
		public RSA ToRSA()
		{
			CheckKey();
			if (_key.PrivateKey == null)
			    return PemParser.CreatePublicRsa(_key.PublicKey);
			return PemParser.CreatePrivateRsa(_key.PrivateKey);
		}
		#endregion

		#region ISignatureKeyInfo implementation

		/// <summary>
		/// Gets whether public key is available..
		/// </summary>
		public bool HasPublicKey
		{
			get
			{
				if (_key == null)
					return false;
                return _key.PublicKey != null;
			}
		}
		/// <summary>
		/// Gets whether private key is available.
		/// </summary>
		public bool HasPrivateKey
		{
			get
			{
				if (_key == null)
					return false;
                return _key.PrivateKey != null;
			}
		}
		/// <summary>
		/// Gets or sets RSA key pair.
		/// </summary>
		public Byte[] KeyPair
		{
			get { return GetKeyData(); }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				try
				{
					SetKeyData(value);
				}
				catch (Exception)
				{
					throw new ArgumentException("The key is invalid.");
				}
			}
		}
		/// <summary>
		/// Gets or sets RSA service provider.
		/// </summary>
		public RSA RSA
		{
			get { return ToRSA(); }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				ImportRSA(value);
			}
		}
		#endregion

		#region Static members

		/// <summary>
		/// Creates a new <see cref="RSASignature"/> instance from a key file.
		/// </summary>
		/// <param name="keyFile">File containing license key.</param>
		/// <param name="password">Keyfile password.</param>
		/// <returns>Returns a new <see cref="RSASignature"/> instance.</returns>
		public static RSASignature CreateFromKeyFile(string keyFile, String password = null)
		{
			if (keyFile == null)
				throw new ArgumentNullException("keyFile");

			return new RSASignature(RsaKeyBlob.LoadFromPfx(keyFile, password).ToRsa());
		}
		/// <summary>
		/// Creates a new <see cref="RSASignature"/> instance from key container.
		/// </summary>
		/// <param name="container">Container name.</param>
		/// <returns>Returns a new <see cref="RSASignature"/> instance. 
		/// Or <c>null</c> if the specified container cannot be accessed.</returns>
		public static RSASignature CreateFromKeyContainer(string container)
		{
			if (container == null)
				throw new ArgumentNullException("container");

			RsaKeyBlob kfp = RsaKeyBlob.Load(container, null, null);
            if (kfp == null)
                return null;
            return new RSASignature(kfp.ToRsa());
		}
		private void SetKeyData(Byte[] data)
		{
			// Attempt to import as private key,
			// then fallback to public key.

			try
			{
				SetPrivateKeyData(data);
			}
			catch (Exception)
			{
				SetPublicKeyData(data);
			}
		}

		private void SetPrivateKeyData(Byte[] data)
		{
			RsaPrivateKeyStructure structure =
				(RsaPrivateKeyStructure)Asn1Parser.Parse(data);
			if (structure.Count != 9)
				throw new InvalidOperationException("Invalid private key.");
			RsaPrivateKeyReader kp = new RsaPrivateKeyReader(structure);
			KeyParams publicKey = new BaseKey(false, kp.Modulus, kp.PublicExponent);
			KeyParams privateKey = new CompositeKey(
				kp.Modulus,
				kp.PublicExponent,
				kp.PrivateExponent,
				kp.Prime1,
				kp.Prime2,
				kp.Exponent1,
				kp.Exponent2,
				kp.Coefficient);
			_key = new KeyMaterial(new AgreementResult(publicKey, privateKey));
			_keySize = _key.GetKeySize();
		}
		private void SetPublicKeyData(Byte[] data)
		{
			BaseKey kp =
				(BaseKey)EcKeyFactory.CreatePublicKey(data);
			_key = new KeyMaterial(kp);
			_keySize = _key.GetKeySize();
		}
		private void CheckKey()
		{
			if (_key == null || _key.PublicKey == null)
				throw new InvalidOperationException(
					"Private key must be available.");
		}
		private Byte[] GetKeyData(Boolean publicKeyOnly)
		{
			CheckKey();
			if (publicKeyOnly)
			{
                return PrivateKeyInfoEncoder.CreatePublicKeyInfo(_key.PublicKey).GetEncoded();
            }
			if (_key.PrivateKey == null)
				throw new InvalidOperationException(
					"Private key is unavailable.");
			return PrivateKeyEncoder.CreatePrivateKeyInfo(_key.PrivateKey).PrivateKey.GetDerEncoded();
		}
		private Byte[] GetKeyData()
		{
			CheckKey();
			if (_key.PrivateKey == null)
				return PrivateKeyInfoEncoder.CreatePublicKeyInfo(_key.PublicKey).GetEncoded();
			return PrivateKeyEncoder.CreatePrivateKeyInfo(_key.PrivateKey).PrivateKey.GetDerEncoded();
		}
		#endregion
	}
}
