/*
 * Collects licenses in memory, turns them into a signed, encoded text string, and reads such
 * strings back in. Parse and Load hand the text to a LicenseManager through a nested adapter,
 * which passes each request for a restriction or signature provider to the builder's two events so
 * that handlers can supply the instance. The byte form comes from a LicenseData that combines the
 * license list, the random mask, the signature and the provider, and is then encoded as Base32 or
 * Ascii85. Adding or removing a license clears the cached signed data and signature, so Sign must
 * run again after the last change before the saved string carries a fresh signature.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Torsavex.Licensing
{
    public sealed class StringLicenseBuilder : ILicenseBuilder, ICreateCustomRestriction, ICreateCustomSignatureProvider, IReadableLicenseString
    {
        /// <summary>
        /// Passed to LicenseManager during parsing; it holds no state of its own beyond the owning
        /// builder whose events it raises.
        /// </summary>
        private sealed class LicenseFactoryAdapter : LicenseFactoryBase, ICombinedLicenseFactory, ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory
        {
            private StringLicenseBuilder builder;

            public LicenseFactoryAdapter(StringLicenseBuilder owner) : base()
            {
                if ((owner == null ? 0 : 1) == 0)
                {
                    throw new ArgumentNullException("factory");
                }
                
                builder = owner;
            }

            public Restriction CreateRestriction(string type, string restrictionXml)
            {
                return CreateRestriction(type);
            }

            /// <summary>
            /// Raises the builder's CreateCustomRestriction event and returns whatever Restriction
            /// a handler put on the event args, so the result depends entirely on the subscribed
            /// handlers.
            /// </summary>
            public override Restriction CreateRestriction2(string restrictionType)
            {
                var claimEventArgs = new CreateCustomRestrictionEventArgs(restrictionType);
                builder.RaiseCreateCustomRestriction(claimEventArgs);
                return claimEventArgs.Restriction;
            }

            /// <summary>
            /// Works like CreateRestriction2 but for signature providers: a handler sets
            /// SignatureProvider on the args, and that value is returned to the manager.
            /// </summary>
            public override ISignatureProvider CreateSignatureProvider(string signatureProviderName)
            {
                var signatureProviderEventArgs = new CreateCustomSignatureProviderEventArgs(signatureProviderName);
                builder.RaiseCreateCustomSignatureProvider(signatureProviderEventArgs);
                return signatureProviderEventArgs.SignatureProvider;
            }
        }

        private List<ILicense> licenses;
        private ISignatureProvider signatureProvider;
        private StringFormat format;
        /// <summary>
        /// Random bytes by default, fed into LicenseData for both the signed data and the encoded
        /// bytes, and its length is passed to LicenseManager when parsing.
        /// </summary>
        private byte[] mask;
        /// <summary>
        /// Null until Sign runs or a string is parsed, and set back to null whenever the license
        /// list changes.
        /// </summary>
        private byte[] signature;
        /// <summary>
        /// Cache of the bytes that get signed; GetSignedData fills it lazily, while GetBytes, Load
        /// and Parse overwrite it.
        /// </summary>
        private byte[] signedData;
        private EventHandler<CreateCustomRestrictionEventArgs> createCustomRestriction;
        private EventHandler<CreateCustomSignatureProviderEventArgs> createCustomSignatureProvider;

        public StringFormat Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction
        {
            add
            {
                // Lock-free subscription: the combined delegate is published only if the field
                // still holds the value the loop read, and otherwise the loop retries with the
                // newer value, so concurrent add and remove calls never lose a handler.
                EventHandler<CreateCustomRestrictionEventArgs> current = createCustomRestriction;
                EventHandler<CreateCustomRestrictionEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CreateCustomRestrictionEventArgs> combined = (EventHandler<CreateCustomRestrictionEventArgs>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<CreateCustomRestrictionEventArgs>>(ref createCustomRestriction, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler<CreateCustomRestrictionEventArgs> current = createCustomRestriction;
                EventHandler<CreateCustomRestrictionEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CreateCustomRestrictionEventArgs> combined = (EventHandler<CreateCustomRestrictionEventArgs>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<CreateCustomRestrictionEventArgs>>(ref createCustomRestriction, combined, original);
                }
                while (current != original);
            }
        }

        public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider
        {
            add
            {
                // Same compare-and-swap retry loop as the restriction event, applied to the
                // signature provider handlers.
                EventHandler<CreateCustomSignatureProviderEventArgs> current = createCustomSignatureProvider;
                EventHandler<CreateCustomSignatureProviderEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CreateCustomSignatureProviderEventArgs> combined = (EventHandler<CreateCustomSignatureProviderEventArgs>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<CreateCustomSignatureProviderEventArgs>>(ref createCustomSignatureProvider, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler<CreateCustomSignatureProviderEventArgs> current = createCustomSignatureProvider;
                EventHandler<CreateCustomSignatureProviderEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CreateCustomSignatureProviderEventArgs> combined = (EventHandler<CreateCustomSignatureProviderEventArgs>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<CreateCustomSignatureProviderEventArgs>>(ref createCustomSignatureProvider, combined, original);
                }
                while (current != original);
            }
        }

        public StringLicenseBuilder()
        {
            // A builder made here has no signature provider, so Sign and Validate throw until one
            // is set or taken from a parsed license.
            Initialize(null);
        }

        public StringLicenseBuilder(ISignatureProvider signer)
        {
            if (signer == null)
            {
                throw new ArgumentNullException(nameof(signer));
            }

            Initialize(signer);
        }

        private void Initialize(ISignatureProvider signer)
        {
            licenses = new List<ILicense>();
            signatureProvider = signer;
            // Each new builder starts with its own random mask of StringLicense.DefaultMaskSize
            // bytes and with Base32 output.
            mask = Utilities.CreateRandomBytes(StringLicense.DefaultMaskSize);
            format = StringFormat.Base32;
        }

        public string ToReadableString(string format)
        {
            return ToString(format);
        }

        private void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs e)
        {
            // The handler is copied to a local first so that a concurrent unsubscribe between the
            // null check and the call cannot leave a null delegate to invoke.
            EventHandler<CreateCustomRestrictionEventArgs> handler = createCustomRestriction;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCreateCustomRestriction(CreateCustomRestrictionEventArgs e)
        {
            OnCreateCustomRestriction(e);
        }

        private void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e)
        {
            EventHandler<CreateCustomSignatureProviderEventArgs> handler = createCustomSignatureProvider;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e)
        {
            OnCreateCustomSignatureProvider(e);
        }

        /// <summary>
        /// The format name is matched case-insensitively, so "BASE32" selects Base32Encoding and
        /// "Ascii" selects Ascii85Encoding, while a name such as "ascii85" reaches the default
        /// branch and throws; an empty string falls back to the Format property.
        /// </summary>
        public string ToString(string format)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
            if (format == string.Empty)
            {
                return ToString();
            }

            IEncoding encoding = null;
            switch (format.ToLowerInvariant())
            {
                case "base32":
                    encoding = new Base32Encoding();
                    break;
                case "ascii":
                    encoding = new Ascii85Encoding();
                    break;
                default:
                    throw new ArgumentException(null);
            }

            // Each call rebuilds the bytes from the current list, so the text always reflects the
            // latest licenses and whatever signature is currently held.
            var bytes = GetBytes();
            return encoding.Encode(bytes);
        }

        public override string ToString()
        {
            var bytes = GetBytes();
            // Any Format value other than Ascii produces Base32 text.
            if (Format == StringFormat.Ascii)
            {
                return new Ascii85Encoding().Encode(bytes);
            }
            return new Base32Encoding().Encode(bytes);
        }

        public ISignatureProvider SignatureProvider
        {
            get
            {
                return signatureProvider;
            }
            set
            {
                signatureProvider = value;
            }
        }

        public IEnumerable<ILicense> ToLicenses()
        {
            return licenses;
        }

        public void Load(Stream stream)
        {
            if ((stream == null ? 0 : 1) == 0)
            {
                throw new ArgumentNullException("stream");
            }
            
            // Disposing the StreamReader also closes the underlying stream, so the caller cannot
            // reuse it after Load.
            using (var reader = new StreamReader(stream))
            {
                Load(reader);
            }
        }

        public void Load(TextReader reader)
        {
            LicenseManager manager;
            if ((reader == null ? 0 : 1) == 0)
            {
                throw new ArgumentNullException("reader");
            }
                
            // The whole reader is consumed before parsing, so the input must hold exactly one
            // license string.
            string text = reader.ReadToEnd();
            var factory = new LicenseFactoryAdapter(this);
            manager = new LicenseManager(factory);
            // Passes the current mask length to the manager as its MaskSize, so text written with
            // a different mask size than this builder holds would be split at the wrong place.
            manager.MaskSize = mask.Length;
            manager.Parse(text);
            licenses = new List<ILicense>(manager.Licenses);
            // A provider already set on the builder wins; the one found in the parsed text is used
            // only when none was set.
            if ((signatureProvider == null ? 1 : 0) != 0)
            {
                signatureProvider = manager.SignatureProvider;
            }

            // Keeping the parsed signed data and signature lets Validate check the loaded string
            // directly, without rebuilding the data first.
            signedData = manager.SignedData;
            signature = manager.Signature;
        }

        /// <summary>
        /// Does the same work as Load(TextReader), but on a string that is already in memory, and
        /// it replaces the current license list.
        /// </summary>
        public void Parse(string license)
        {
            LicenseManager manager;
            var factory = new LicenseFactoryAdapter(this);
            manager = new LicenseManager(factory);
            manager.MaskSize = mask.Length;
            manager.Parse(license);
            licenses = new List<ILicense>(manager.Licenses);
            if ((signatureProvider == null ? 1 : 0) != 0)
            {
                signatureProvider = manager.SignatureProvider;
            }
            signedData = manager.SignedData;
            signature = manager.Signature;
        }

        public void Save(Stream stream)
        {
            StreamWriter writer;
            if ((stream == null) ? true : false)
            {
                throw new ArgumentNullException("stream");
            }

            // The writer is flushed but not disposed, so the stream stays open and positioned
            // after the UTF-8 text.
            writer = new StreamWriter(stream, System.Text.Encoding.UTF8);
            Save(writer);
            writer.Flush();
        }

        public void Save(TextWriter writer)
        {
            if ((writer == null) ? true : false)
            {
                throw new ArgumentNullException("writer");
            }

            writer.Write(ToString());
        }

        public void SetMaskSize(int size)
        {
            // Zero is accepted and yields an empty mask; only negative sizes throw.
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }

            mask = Utilities.CreateRandomBytes(size);
        }

        public void SetMask(byte[] mask)
        {
            if ((mask == null ? 0 : 1) == 0)
            {
                throw new ArgumentNullException(nameof(mask));
            }
         
            // The array is stored by reference, so later changes the caller makes to it flow into
            // the signed data and the output.
            this.mask = mask;
        }

        public void AddOrUpdate(ILicense license)
        {
            if ((license == null) ? true : false)
            {
                throw new ArgumentNullException("license");
            }

            // A license counts as already present either by List.IndexOf or, failing that, by a
            // matching Id, so a different object carrying an existing Id replaces that entry in
            // place and keeps its position in the list.
            int index = IndexOf(license);
            if ((index == -1) ? true : false)
            {
                licenses.Add(license);
            }
            else
            {
                licenses[index] = license;
            }

            // Any change makes the old signature describe different data, so both caches are
            // cleared and Sign has to run again.
            ResetSignature();
        }

        public bool Remove(ILicense license)
        {
            if ((license == null) ? true : false)
            {
                throw new ArgumentNullException("license");
            }

            int index = IndexOf(license);
            if (index != -1)
            {
                licenses.RemoveAt(index);
                ResetSignature();
                return true;
            }
            return false;
        }

        public void Sign()
        {
            // The provider is looked up before the try block, so a missing provider surfaces as
            // the plain InvalidOperationException from GetSignatureProvider, while failures inside
            // SignData are wrapped with the original as InnerException.
            ISignatureProvider provider = GetSignatureProvider();
            byte[] data = GetSignedData();
            try
            {
                signature = provider.SignData(data);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Exception signing. Please see InnerException.", ex);
            }
        }

        public bool Validate()
        {
            ISignatureProvider provider = GetSignatureProvider();
            // Uses the cached signed data if present, which after Load or Parse is the data taken
            // from the string, and compares it with the current signature.
            byte[] data = GetSignedData();
            return provider.VerifyData(data, signature);
        }

        private ISignatureProvider GetSignatureProvider()
        {
            if ((signatureProvider == null ? 0 : 1) == 0)
            {
                throw new InvalidOperationException("No signature provider is available. Please sepecify a signature provider either in the constructor, the property or the Load/Parse methods, where the builder can retrieve it from the license.");
            }

            return signatureProvider;
        }

        private void ResetSignature()
        {
            signedData = null;
            signature = null;
        }

        private int IndexOf(ILicense license)
        {
            if (license == null)
            {
                return -1;
            }

            int index = licenses.IndexOf(license);
            if (index != -1)
            {
                return index;
            }

            // A null Id skips the Id search, so such a license matches only through List.IndexOf.
            if ((license.Id == null ? 1 : 0) == 0)
            {
                for (int i = 0; i < licenses.Count; i++)
                {
                    if (licenses[i].Id == license.Id)
                    {
                        return i;
                    }
                }
            }

            // Reaching this point means neither search matched, and index still holds -1.
            return index;
        }

        private byte[] GetSignedData()
        {
            // Built only once per cache cycle; the same bytes are then reused by Sign and Validate
            // until a change or a GetBytes call replaces them.
            if (signedData == null)
            {
                var data = new LicenseData { Mask = mask, SignatureProvider = SignatureProvider };
                data.ProcessLicenses(licenses);
                signedData = data.SignedData;
            }

            return signedData;
        }

        private byte[] GetBytes()
        {
            // Unlike GetSignedData this always builds a fresh LicenseData and includes the
            // signature, and as a side effect it replaces the signedData cache with the data it
            // just computed.
            var data = new LicenseData { Mask = mask, Signature = signature, SignatureProvider = SignatureProvider };
            data.ProcessLicenses(licenses);
            signedData = data.SignedData;
            return data.Bytes;
        }
    }
}
