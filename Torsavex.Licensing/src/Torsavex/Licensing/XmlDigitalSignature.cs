/*
 * Holds an RSA key and an XML document so that the document can be signed with a ds:Signature
 * element appended to its root, and later checked against that key. The key can come from a
 * constructor, the RSA or KeyPair setters, a PFX file, a key container, or an RsaKeyInfoClause
 * inside a signed document's KeyInfo. A document must be loaded through LoadXml or
 * CreateFromSignedXml, and a key must be present, before Sign, VerifySignature or WriteXml are
 * called; otherwise they throw InvalidOperationException. Sign caches the computed bytes in
 * SignatureValue, and the same key can also be exported as PEM text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.XPath;

namespace Torsavex.Licensing
{
   public class XmlDigitalSignature : ISignatureProvider, ISignatureWriter, IRSAKeys, ISignatureKeyInfo
   {
      /// <summary>
      /// Can become null through the RSA setter or when a signed document carried no RSA key
      /// clause, so every key-dependent member checks it first.
      /// </summary>
      private RSA mRSA;

      /// <summary>
      /// Set only by LoadXml and the internal constructor; GetRootElement throws while it is null.
      /// </summary>
      private XmlDocument mDocument;
      /// <summary>
      /// The signature element produced by the last Sign, or the one found by CreateFromSignedXml;
      /// SignatureXml returns an empty string while it is null.
      /// </summary>
      private XmlElement mSignatureElement;

      public static readonly string XmlDSigNamespace = "http://www.w3.org/2000/09/xmldsig#";

      /// <summary>
      /// The public constructors start this as an empty array so SignatureValue is not null before
      /// the first Sign; CreateSignatureElement overwrites it.
      /// </summary>
      private byte[] mSignatureValue;
      /// <summary>
      /// When true, CreateSignatureElement adds an RsaKeyInfoClause built from the key to KeyInfo,
      /// which is the clause CreateRSAFromSignature later looks for when a key is recovered from a
      /// document alone.
      /// </summary>
      private bool mGenerateKeyInfo;

      public RSA RSA
      {
         get { return mRSA; }
         set { mRSA = value; }
      }

      public bool GenerateKeyInfo
      {
         get { return mGenerateKeyInfo; }
         set { mGenerateKeyInfo = value; }
      }

      public byte[] SignatureValue
      {
         get { return mSignatureValue; }
      }

      internal string SignatureXml
      {
         get { return (mSignatureElement != null) ? mSignatureElement.OuterXml : string.Empty; }
      }

      public XmlDigitalSignature(RSA rsa)
      {
         if (rsa == null)
            throw new ArgumentNullException("rsa");

         mRSA = rsa;
         mSignatureValue = new byte[] { };
      }

      public XmlDigitalSignature(RSA rsa, bool generateKeyInfo)
      {
         if (rsa == null)
            throw new ArgumentNullException("rsa");

         mRSA = rsa;
         mGenerateKeyInfo = generateKeyInfo;
         mSignatureValue = new byte[] { };
      }

      internal XmlDigitalSignature(XmlDocument document, XmlElement signatureElement, RSA rsa, byte[] signatureValue)
      {
         mDocument = document;
         mSignatureElement = signatureElement;
         mRSA = rsa;
         mSignatureValue = signatureValue;
      }

      /// <summary>
      /// Reports the XML-DSig namespace URI rather than a specific signature method identifier.
      /// </summary>
      public string AlgorithmName
      {
         get { return XmlDSigNamespace; }
      }

      byte[] ISignatureProvider.SignData(byte[] data)
      {
         throw new NotSupportedException();
      }

      bool ISignatureProvider.VerifyData(byte[] data, byte[] signature)
      {
         return VerifySignature();
      }

      /// <summary>
      /// Rejects a null or empty path before any file is created; the StreamWriter replaces an
      /// existing file and is disposed once the PEM text is written.
      /// </summary>
      public void WritePem(string path, bool publicKeyOnly)
      {
         if (path == null)
            throw new ArgumentNullException("path");
         if (path.Length == 0)
            throw new ArgumentException("path cannot be empty", "path");

         using (StreamWriter writer = new StreamWriter(path))
            WritePem(writer, publicKeyOnly);
      }

      /// <summary>
      /// Disposing the StreamWriter also closes the caller's stream, so the stream cannot be used
      /// after this call returns.
      /// </summary>
      public void WritePem(Stream stream, bool publicKeyOnly)
      {
         if (stream == null)
            throw new ArgumentNullException("stream");

         using (StreamWriter writer = new StreamWriter(stream))
            WritePem(writer, publicKeyOnly);
      }

      private void WritePem(TextWriter writer, bool publicKeyOnly)
      {
         RSA rsa = RSA;
         if (rsa == null)
            throw new InvalidOperationException("No RSA provider is present.");

         PemWriter pemWriter = new PemWriter(writer);

         // Public-only output writes a single public key object; otherwise only the Private member
         // of the pair returned by PemParser is written.
         if (publicKeyOnly)
         {
            BaseKey publicKey = PemParser.GetRsaPublicKey(rsa);
            pemWriter.WriteObject(new PemObject(publicKey));
         }
         else
         {
            AgreementResult keyPair = PemParser.GetRsaKeyPair(rsa);
            pemWriter.WriteObject(new PemObject(keyPair.Private));
         }
      }

      public bool HasPublicKey
      {
         get
         {
            RSA rsa = RSA;
            if (rsa != null)
            {
               // Each query wraps the current key in a new RSASignature and takes the answer from
               // it, or returns false when no key is set.
               RSASignature signature = new RSASignature(rsa);
               return signature.HasPublicKey;
            }

            return false;
         }
      }

      public bool HasPrivateKey
      {
         get
         {
            RSA rsa = RSA;
            if (rsa != null)
            {
               RSASignature signature = new RSASignature(rsa);
               return signature.HasPrivateKey;
            }

            return false;
         }
      }

      public byte[] KeyPair
      {
         get
         {
            RSA rsa = RSA;
            if (rsa != null)
            {
               RSASignature signature = new RSASignature(rsa);
               return signature.KeyPair;
            }
            else
               return null;
         }
         // Replaces the key entirely by parsing the bytes into a new RSASignature and converting
         // it; if parsing or ToRSA throws, mRSA keeps its previous value.
         set
         {
            if (value == null)
               throw new ArgumentNullException("KeyPair");

            RSASignature signature = new RSASignature();
            signature.KeyPair = value;
            mRSA = signature.ToRSA();
         }
      }

      public bool HasKeySize
      {
         get
         {
            return (mRSA != null);
         }
      }

      public int KeySize
      {
         // Returns 0 instead of throwing when no key is present, matching HasKeySize being false.
         get { return (mRSA != null) ? mRSA.KeySize : 0; }
      }

      /// <summary>
      /// Finds the first ds:Signature in the parsed XML and takes the key from its KeyInfo; without
      /// an RSA clause the result holds a null key, so VerifySignature on it throws until RSA or
      /// KeyPair is set.
      /// </summary>
      public static XmlDigitalSignature CreateFromSignedXml(string xml)
      {
         if (xml == null)
            throw new ArgumentNullException("xml");

         XmlDocument document = new XmlDocument();
         // A null resolver stops the parser from fetching external DTDs or entities that the input
         // refers to.
         document.XmlResolver = null;
         document.LoadXml(xml);

         XmlElement signatureElement = FindSignatureElement(document.DocumentElement);
         if (signatureElement == null)
            throw new ArgumentException("No signature element found.");

         SignedXmlDocument reader = new SignedXmlDocument();
         reader.LoadXml(signatureElement);

         RSA rsa = CreateRSAFromSignature(reader);
         return new XmlDigitalSignature(document, signatureElement, rsa, reader.SignatureValue);
      }

      public static XmlDigitalSignature CreateFromKeyFile(string keyFile, string password = null)
      {
         if (keyFile == null)
            throw new ArgumentNullException("keyFile");

         return new XmlDigitalSignature(RsaKeyBlob.LoadFromPfx(keyFile, password).ToRsa());
      }

      public static XmlDigitalSignature CreateFromKeyContainer(string container)
      {
         if (container == null)
            throw new ArgumentNullException("container");

         // When Load returns null, this returns null rather than throwing, so callers must check
         // the result.
         RsaKeyBlob pair = RsaKeyBlob.Load(container, null, null);
         if (pair == null)
            return null;

         return new XmlDigitalSignature(pair.ToRsa());
      }

      public RSASignature ToRSASignature()
      {
         return new RSASignature(GetRSA());
      }

      /// <summary>
      /// Replaces the held document, but a key is read from its signature only when none is set
      /// yet, so a key that is already set takes precedence over one embedded in the document.
      /// </summary>
      public void LoadXml(string xml)
      {
         if (xml == null)
            throw new ArgumentNullException("xml");

         XmlDocument document = new XmlDocument();
         document.XmlResolver = null;
         document.LoadXml(xml);
         mDocument = document;

         XmlElement signatureElement = FindSignatureElement(document.DocumentElement);
         if (signatureElement != null && mRSA == null)
         {
            SignedXmlDocument reader = new SignedXmlDocument();
            reader.LoadXml(signatureElement);
            mRSA = CreateRSAFromSignature(reader);
         }
      }

      /// <summary>
      /// Passing an empty uri means CreateReference is never called, so the reference carries only
      /// the XmlNodeFlag transform.
      /// </summary>
      public void Sign()
      {
         XmlElement root = GetRootElement();
         mSignatureElement = UpdateSignatureElement(root, string.Empty);
      }

      /// <summary>
      /// The key is checked first, so a missing key throws even for an unsigned document; a
      /// document with no ds:Signature returns false rather than throwing.
      /// </summary>
      public bool VerifySignature()
      {
         RSA rsa = GetRSA();
         XmlElement root = GetRootElement();
         XmlElement signatureElement = FindSignatureElement(root);
         if (signatureElement != null)
         {
            SignedXmlDocument verifier = new SignedXmlDocument(root);
            verifier.LoadXml(signatureElement);
            return verifier.CheckSignature(rsa);
         }

         return false;
      }

      /// <summary>
      /// Writes the whole root element, including any Signature that Sign appended to it.
      /// </summary>
      public void WriteXml(XmlWriter writer)
      {
         if (writer == null)
            throw new ArgumentNullException("writer");

         XmlElement root = GetRootElement();
         root.WriteTo(writer);
      }

      private RSA GetRSA()
      {
         RSA rsa = RSA;
         if (rsa == null)
            throw new InvalidOperationException("No RSA provider is present");

         return rsa;
      }

      private XmlElement GetRootElement()
      {
         if (mDocument == null)
            throw new InvalidOperationException("No data has been loaded.");

         return mDocument.DocumentElement;
      }

      /// <summary>
      /// The old signature is removed before signing because the empty-URI reference covers the
      /// whole document, and a stale Signature element would otherwise become part of the signed
      /// content.
      /// </summary>
      private XmlElement UpdateSignatureElement(XmlElement element, string uri)
      {
         XmlElement signatureElement = FindSignatureElement(element);
         if (signatureElement != null)
            element.RemoveChild(signatureElement);

         return CreateSignatureElement(element, uri);
      }

      private XmlElement CreateSignatureElement(XmlElement element, string uri)
      {
         RSA rsa = GetRSA();

         SignedXmlDocument signedXml = new SignedXmlDocument(element);
         signedXml.SigningKey = rsa;
         // The signature and canonicalization method identifiers are taken from StringResources
         // rather than written as literals.
         signedXml.SignedInfo.SignatureMethod = StringResources.DecodeString("", 59391);
         signedXml.SignedInfo.CanonicalizationMethod = StringResources.DecodeString("", 60108);

         XmlSignatureElement reference = new XmlSignatureElement();
         // In XML-DSig an empty Uri makes the reference point at the whole document that contains
         // the signature.
         reference.Uri = "";
         if (uri != null && uri.Length > 0)
         {
            KeyInfoList transforms = CreateReference(uri);
            reference.AddTransform(transforms);
         }

         reference.AddTransform(new XmlNodeFlag(false));
         signedXml.AddReference(reference);

         if (GenerateKeyInfo)
         {
            KeyInfoNode keyInfo = new KeyInfoNode();
            keyInfo.AddClause(new RsaKeyInfoClause(rsa));
            signedXml.KeyInfo = keyInfo;
         }

         // Runs after the reference and the optional KeyInfo are set, because both are part of the
         // signed output; the resulting element is then appended as the last child of the root.
         signedXml.ComputeSignature();

         mSignatureValue = signedXml.SignatureValue;

         XmlElement signatureElement = signedXml.GetXml();
         element.AppendChild(signatureElement);
         return signatureElement;
      }

      private static XmlElement FindSignatureElement(XmlElement node)
      {
         XmlNamespaceManager manager = new XmlNamespaceManager(node.OwnerDocument.NameTable);
         manager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

         // Because the path starts with "//", the search covers the whole owner document rather
         // than only the subtree of node, and returns the first match in document order or null.
         return (XmlElement)node.SelectSingleNode("//ds:Signature", manager);
      }

      private static KeyInfoList CreateReference(string uri)
      {
         XmlDocument document = new XmlDocument();
         XmlElement element = document.CreateElement("Data");
         element.InnerText = uri;

         KeyInfoList reference = new KeyInfoList();
         reference.LoadInnerXml(element.SelectNodes("//Transform"));
         return reference;
      }

      /// <summary>
      /// Returns the key of the first RsaKeyInfoClause and skips any other clause type; returns
      /// null when KeyInfo is missing or has no such clause.
      /// </summary>
      private static RSA CreateRSAFromSignature(SignedXmlDocument reader)
      {
         RSA rsa = null;
         if (reader.KeyInfo != null)
         {
            foreach (object clause in reader.KeyInfo)
            {
               if (clause is RsaKeyInfoClause)
               {
                  rsa = ((RsaKeyInfoClause)clause).Key;
                  break;
               }
            }
         }

         return rsa;
      }
   }
}
