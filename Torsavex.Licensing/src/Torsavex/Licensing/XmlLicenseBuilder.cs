namespace Torsavex.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Provides methods for building XML licenses signed with <see cref="ISignatureProvider"/>
    /// </summary>
    /// <seealso cref="T:Torsavex.Licensing.ILicenseBuilder" />
    /// <seealso cref="T:Torsavex.Licensing.ICreateCustomRestriction" />
    /// <seealso cref="T:Torsavex.Licensing.ICreateCustomSignatureProvider" />
    /// <seealso cref="T:Torsavex.Licensing.IReadableLicenseString" />
    public class XmlLicenseBuilder : ILicenseBuilder, ICreateCustomRestriction, ICreateCustomSignatureProvider, IReadableLicenseString
    {
        #region Fields

        private ISignatureProvider signer;
        private List<ILicense> licenses;

        private byte[] signature;
        private XDocument document;

        #endregion

        /// <summary>
        /// Occurs when restriction could not be automatically created. Event should be handled in order to create
        /// custom restrictions.
        /// </summary>
        public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction;

        /// <summary>
        /// Occurs when signature provider could not be automatically created. Event should be handled in order to create
        /// custom signature provider.
        /// </summary>
        public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider;

        /// <summary>
        /// Gets or sets the encoding.
        /// </summary>
        /// <value>By default, the value is <see cref="System.Text.Encoding.Unicode"/>.</value>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether XML declaration should be added or not.
        /// </summary>
        /// <value>
        /// By default, the value is <c>false</c>.
        /// </value>
        public bool AddXmlDeclaration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the builder output will be formatted or not.
        /// </summary>
        /// <value>
        /// By default, the value is <c>true</c>.
        /// </value>
        public bool Formatted { get; set; }

        /// <summary>
        /// Gets or sets signer for the builder.
        /// </summary>
        /// <value>
        /// <see cref="ISignatureProvider"/> instance.
        /// </value>
        public ISignatureProvider SignatureProvider
        {
            get => signer;
            set => signer = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has signature.
        /// </summary>
        public bool HasSignature => signature != null && signature.Length != 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlLicenseBuilder"/> class.
        /// </summary>
        /// <param name="signer">The signature provider.</param>
        /// <exception cref="ArgumentNullException"><paramref name="signer"/> is <c>null</c>.</exception>
        public XmlLicenseBuilder(ISignatureProvider signer)
        {
            if (signer is null)
                throw new ArgumentNullException(nameof(signer));

            SignatureProvider = signer;

            Init();
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlLicenseBuilder"/> class.
        /// </summary>
        public XmlLicenseBuilder()
        {
            Init();
        }

        /// <summary>
        /// Sets the initial properties (when constructor is called).
        /// </summary>
        private void Init()
        {
            licenses = new List<ILicense>();

            Formatted = true;
            Encoding = Encoding.Unicode;
        }

        #endregion

        /// <summary>
        /// Gets the readable license string.
        /// </summary>
        /// <param name="format">The format.
        /// Argument should be a single character (optionally followed by a precision specifier)
        /// or a string containing only "X".
        /// Single character can be "X", "G", "x" or "g".
        /// Specific format is defined by the license provider or license builder implementation.
        /// </param>
        /// <returns>
        /// Returns the <see cref="T:System.String"/> that represents the current license object.
        /// </returns>
        public string ToReadableString(string format)
        {
            if (format is null)
                throw new ArgumentNullException(nameof(format));

            return Formatted == false || string.Equals(format, "X", StringComparison.OrdinalIgnoreCase)
                ? ToXml(false)
                : ToXml();
        }

        /// <summary>
        /// Reads the license data from specified string.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <exception cref="ArgumentNullException"><paramref name="license"/> is <c>null</c>.</exception>
        public void Parse(string license)
        {
            if (license is null)
                throw new ArgumentNullException(nameof(license));

            LoadXml(license);
        }

        #region Events

        /// <summary>
        /// Raises the <see cref="CreateCustomRestriction" /> event.
        /// </summary>
        /// <param name="e">The <see cref="CreateCustomRestrictionEventArgs"/> instance containing the event data.</param>
        private void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs e)
        {
            EventHandler<CreateCustomRestrictionEventArgs> handler = CreateCustomRestriction;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="CreateCustomRestriction" /> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        internal void InvokeCreateCustomRestriction(CreateCustomRestrictionEventArgs e)
        {
            OnCreateCustomRestriction(e);
        }

        /// <summary>
        /// Raises the <see cref="CreateCustomSignatureProvider" /> event.
        /// </summary>
        /// <param name="e">The <see cref="CreateCustomSignatureProviderEventArgs"/> instance containing the event data.</param>
        private void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e)
        {
            EventHandler<CreateCustomSignatureProviderEventArgs> handler = CreateCustomSignatureProvider;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="CreateCustomSignatureProvider" /> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        internal void InvokeCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e)
        {
            OnCreateCustomSignatureProvider(e);
        }

        #endregion

        #region ILicenseBuilder Members

        /// <summary>
        /// Serializes the licenses, signs it and returns the XML string.
        /// </summary>
        /// <param name="formatted">If <c>true</c> (default), XML will be formatted.</param>
        /// <returns>
        /// XML string with format, defined by the builder.
        /// </returns>
        public string ToXml(bool formatted = true)
        {
            document = CreateXmlDocument();

            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = formatted,
                OmitXmlDeclaration = AddXmlDeclaration == false,
                Encoding = Encoding
            };

            StringBuilder sb = new StringBuilder();

            using (XmlWriter writer = XmlWriter.Create(new EncodingStringWriter(sb, Encoding), settings))
            {
                // Save the document to the writer
                document.Save(writer);
            }

            // Get the string from writer
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the content and returns a collection of licenses.
        /// </summary>
        /// <returns>
        /// Enumerable collection of <see cref="ILicense"/> instances.
        /// </returns>
        public IEnumerable<ILicense> ToLicenses() => licenses;

        /// <summary>
        /// Loads the license data from the specified XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <exception cref="ArgumentNullException"><paramref name="xml"/> is <c>null</c>.</exception>
        public void LoadXml(string xml)
        {
            if (xml is null)
                throw new ArgumentNullException(nameof(xml));

            LoadCore(xml);
        }

        /// <summary>
        /// Loads the license data from the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <c>null</c>.</exception>
        public void Load(Stream stream)
        {
            if (stream is null)
                throw new ArgumentNullException(nameof(stream));

            using (StreamReader reader = new StreamReader(stream))
            {
                string xml = reader.ReadToEnd();
                LoadCore(xml);
            }
        }

        /// <summary>
        /// Loads the license data from the specified file path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> is <c>null</c>.</exception>
        public void Load(string path)
        {
            if (path is null)
                throw new ArgumentNullException(nameof(path));

            using (StreamReader reader = new StreamReader(path))
            {
                string xml = reader.ReadToEnd();
                LoadCore(xml);
            }
        }

        /// <summary>
        /// Serializes the licenses, signs it and saves it into the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <c>null</c>.</exception>
        public void Save(Stream stream)
        {
            if (stream is null)
                throw new ArgumentNullException(nameof(stream));

            document = CreateXmlDocument();

            // Set up writer settings
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = Encoding,
                OmitXmlDeclaration = AddXmlDeclaration == false,
                Indent = Formatted,
                CloseOutput = false,
            };

            // Save the document to the writer
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                document.WriteTo(writer);
            }
        }

        /// <summary>
        /// Serializes the licenses, signs it and saves it to the specified file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> is <c>null</c>.</exception>
        public void Save(string path)
        {
            if (path is null)
                throw new ArgumentNullException(nameof(path));

            document = CreateXmlDocument();

            // Set up writer settings
            XmlWriterSettings settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = AddXmlDeclaration == false,
                Indent = Formatted,
                Encoding = Encoding
            };

            // Save the document to file
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                document.Save(writer);
            }
        }

        /// <summary>
        /// Adds or updates the license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <exception cref="ArgumentNullException"><paramref name="license"/> is <c>null</c>.</exception>
        public void AddOrUpdate(ILicense license)
        {
            if (license is null)
                throw new ArgumentNullException(nameof(license));

            // Find existing index
            int index = FindIndexOf(license);

            // If exists, remove it
            if (index != -1)
                licenses.RemoveAt(index);

            // Add new license
            licenses.Add(license);
        }

        /// <summary>
        /// Removes the spcecified license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// If the license exists and was removed, returns <c>true</c>; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="license"/> is <c>null</c>.</exception>
        public bool Remove(ILicense license)
        {
            if (license is null)
                throw new ArgumentNullException(nameof(license));

            // Find existing index
            int index = FindIndexOf(license);

            if (index == -1)
                return false;

            licenses.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Signs all licenses.
        /// </summary>
        public void Sign()
        {
            // Validate signer
            ISignatureProvider provider = ValidateSignatureProvider();

            XmlLicenseBuilder builder = this;

            // Create new document, which doesn't have signature
            builder.document = CreateXmlDocument(false);

            // Sign document
            if (provider is XmlDigitalSignature digital)
            {
                // The signer is XmlDigitalSignature, so specific signing is required
                // This will create a document signature, which is different from generic signature
                digital.Sign();

                // Update XML
                digital.LoadXml(document.ToString());

                // Save the signature value
                signature = digital.SignatureValue;

                return;
            }

            // All other signature types can be signed by specified data
            LicenseXmlConverter converter = new LicenseXmlConverter();
            signature = provider.SignData(converter.ToBytes(document));
        }

        /// <summary>
        /// Validates the signature.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> when signature is valid; otherwise <c>false</c>.
        /// </returns>
        public bool Validate()
        {
            // Validate signer
            ISignatureProvider provider = ValidateSignatureProvider();

            // Validate document
            XDocument doc = ValidateDocument();

            // Validate signature
            if (provider is XmlDigitalSignature digital)
            {
                // The XML digital signature verifies itself
                return digital.VerifySignature();
            }

            // Generic signature: Validate signature for document data
            byte[] sig = ValidateSignature();
            LicenseXmlConverter converter = new LicenseXmlConverter();
            return provider.VerifyData(converter.ToBytes(doc), sig);
        }

        private XElement SerializeSignature()
        {
            if (signer is null)
                return null;

            if (signer is XmlDigitalSignature digital)
            {
                if (string.IsNullOrEmpty(digital.SignatureXml) == false)
                    return XElement.Parse(digital.SignatureXml);

                return null;
            }

            if (signature is null)
                return null;

            XElement xSignature = new XElement("Signature");

            XElement xDigital = new XElement("Signature", new XAttribute("Algorithm", signer.AlgorithmName));
            xSignature.Add(xDigital);

            using (XmlWriter writer = xSignature.CreateWriter())
            {
                WriteSignatureData(signer, writer);
            }

            xSignature.Add(new XElement("Value", Convert.ToBase64String(signature)));

            return xSignature;
        }

        private static void WriteSignatureData(ISignatureProvider provider, XmlWriter writer)
        {
            if (provider is ILicenseSerializable data)
                data.Write(writer);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Creates the XML document.
        /// </summary>
        private XDocument CreateXmlDocument(bool applySignature = true)
        {
            XNamespace ns = XNamespace.Get("http://schemas.licensing.example/2013/license");
            XDocument xml = new XDocument(new XElement("Licenses", new XAttribute(XNamespace.Xmlns + "xsi", ns)));

            // Define the declaration
            if (AddXmlDeclaration)
                xml.Declaration = new XDeclaration("1.0", Encoding?.WebName ?? string.Empty, string.Empty);

            // Append license elements
            foreach (ILicense license in licenses)
            {
                XElement licenseNode = CreateLicenseElement(xml, license);
                xml.Root.Add(licenseNode);
            }

            // Do not add the signature if it's not requested
            if (applySignature == false)
                return xml;

            // Append signature if signed
            var xSignature = SerializeSignature();

            if (xSignature is null == false)
                xml.Root.Add(xSignature);

            return xml;
        }

        /// <summary>
        /// Creates the license element.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="license">The license.</param>
        /// <returns>Returns XElement instance.</returns>
        private XElement CreateLicenseElement(XDocument doc, ILicense license)
        {
            XElement xLicense = new XElement("License");

            // Create license attributes
            if (string.IsNullOrWhiteSpace(license.Id) == false)
                xLicense.Add(new XAttribute("Id", license.Id));

            if (license.IssueDate != null)
                xLicense.Add(new XAttribute("IssueDate", Utilities.FormatXmlDateTime(license.IssueDate.Value)));

            if (license.ExpireDate != null)
                xLicense.Add(new XAttribute("ExpireDate", Utilities.FormatXmlDateTime(license.ExpireDate.Value)));

            if (license.SupportExpireDate != null)
                xLicense.Add(new XAttribute("SupportExpireDate", Utilities.FormatXmlDateTime(license.SupportExpireDate.Value)));

            if (string.IsNullOrWhiteSpace(license.Type) == false)
                xLicense.Add(new XAttribute("Type", license.Type));

            // Add required assemblies
            foreach (string assemblyName in license.Assemblies)
            {
                ConnectionString assemblyInfo = ConnectionString.ParseSettings(assemblyName);
                XElement assemblyElement = new XElement("RequireAssembly");
                assemblyElement.Add(new XAttribute("name", assemblyInfo.Server));

                if (assemblyInfo.Password != null)
                    assemblyElement.Add(new XAttribute("version", assemblyInfo.Password));

                if (assemblyInfo.UserId != null)
                    assemblyElement.Add(new XAttribute("UserId", assemblyInfo.UserId));

                if (assemblyInfo.Database != null)
                    assemblyElement.Add(new XAttribute("Database", assemblyInfo.Database));

                xLicense.Add(assemblyElement);
            }

            // Create and append licensee element
            if (license.Licensee != null)
            {
                Licensee licensee = license.Licensee;
                XElement xLicensee = new XElement("Licensee");

                if (string.IsNullOrWhiteSpace(licensee.Id) == false)
                    xLicensee.Add(new XAttribute("Id", licensee.Id));

                if (string.IsNullOrWhiteSpace(licensee.Name) == false)
                    xLicensee.Add(new XAttribute("name", licensee.Name));

                if (string.IsNullOrWhiteSpace(licensee.Url) == false)
                    xLicensee.Add(new XAttribute("Url", licensee.Url));

                if (string.IsNullOrWhiteSpace(licensee.Company) == false)
                    xLicensee.Add(new XAttribute("Company", licensee.Company));

                if (string.IsNullOrWhiteSpace(licensee.ContactInfo) == false)
                    xLicensee.Add(new XAttribute("ContactInfo", licensee.ContactInfo));

                if (Utilities.IsNullOrEmpty(licensee.Data) == false)
                    xLicensee.Add(new XElement("Data", Convert.ToBase64String(licensee.Data)));

                xLicense.Add(xLicensee);
            }

            // Create and append product element
            if (license.Product != null)
            {
                Product product = license.Product;
                XElement xProduct = new XElement("Product");

                if (string.IsNullOrWhiteSpace(product.Id) == false)
                    xProduct.Add(new XAttribute("Id", product.Id));

                if (string.IsNullOrWhiteSpace(product.Name) == false)
                    xProduct.Add(new XAttribute("name", product.Name));

                if (string.IsNullOrWhiteSpace(product.Version) == false)
                    xProduct.Add(new XAttribute("version", product.Version));

                if (string.IsNullOrWhiteSpace(product.Url) == false)
                    xProduct.Add(new XAttribute("Url", product.Url));

                if (string.IsNullOrWhiteSpace(product.Copyright) == false)
                    xProduct.Add(new XAttribute("Copyright", product.Copyright));

                if (string.IsNullOrWhiteSpace(product.Description) == false)
                    xProduct.Add(new XElement("Description", product.Description));

                xLicense.Add(xProduct);
            }

            // Create and append all components
            if (license.Components.Count > 0)
            {
                XElement xComponents = new XElement("Components");
                xLicense.Add(xComponents);

                foreach (string component in license.Components)
                    if (string.IsNullOrWhiteSpace(component) == false)
                        xComponents.Add(new XElement("Component", component));
            }

            // Create and append restrictions
            if (license.Restrictions.Count > 0)
            {
                // Serialize restrictions
                var restrictions = license.Restrictions;
                XElement xRestrictions = new XElement("Restrictions");
                using (XmlWriter writer = xRestrictions.CreateWriter())
                {
                    foreach (Restriction restriction in restrictions)
                    {
                        writer.WriteStartElement("Restriction");
                        writer.WriteAttributeString("Type", restriction.Name);

                        if (!string.IsNullOrWhiteSpace(restriction.Id))
                            writer.WriteAttributeString("Id", restriction.Id);

                        if (restriction.ExpireDate != null)
                            writer.WriteAttributeString("ExpireDate", Utilities.FormatXmlDateTime(restriction.ExpireDate.Value));

                        WriteRestriction(restriction, writer);

                        writer.WriteEndElement();
                    }
                }

                // Fix all restriction node indicators to use URN format
                XNamespace urn = doc.Root.GetNamespaceOfPrefix("urn");
                foreach (XElement xRestriction in xRestrictions.Elements())
                {
                    XAttribute attrName = xRestriction.Attribute("Type");

                    // Replace the first attribute with the namespaced type attribute
                    List<XAttribute> atts = xRestriction.Attributes().ToList();
                    atts[0] = new XAttribute(urn + "Type", attrName.Value);
                    xRestriction.ReplaceAttributes(atts);
                }

                // Append restrictions to XML
                xLicense.Add(xRestrictions);
            }

            // Create and append feature nodes
            if (license.Features.Count > 0)
            {
                // Filter features to add
                ICollection<Feature> features = license.Features;
                XElement xFeatures = new XElement("Features");

                foreach (Feature feature in features)
                {
                    if (string.IsNullOrWhiteSpace(feature.Name))
                        continue;

                    XElement xFeature = new XElement("Feature");
                    if (string.IsNullOrWhiteSpace(feature.Id) == false)
                        xFeature.Add(new XAttribute("Id", feature.Id));

                    xFeature.Add(new XAttribute("name", feature.Name));

                    if (feature.ExpireDate != null)
                        xFeature.Add(new XAttribute("ExpireDate", Utilities.FormatXmlDateTime(feature.ExpireDate.Value)));

                    if (string.IsNullOrWhiteSpace(feature.Description) == false)
                        xFeature.Add(new XElement("Description", feature.Description));

                    if (Utilities.IsNullOrEmpty(feature.Key) == false)
                        xFeature.Add(new XElement("Key", Convert.ToBase64String(feature.Key)));

                    if (Utilities.IsNullOrEmpty(feature.Data) == false)
                        xFeature.Add(new XElement("Data", Convert.ToBase64String(feature.Data)));

                    xFeatures.Add(xFeature);
                }

                if (xFeatures.Elements().Count() > 0)
                    xLicense.Add(xFeatures);
            }

            // Create and append license fields
            if (license.Fields.Count > 0)
            {
                ICollection<Field> fields = license.Fields;
                XElement xFields = new XElement("Fields");

                foreach (Field field in fields)
                {
                    if (string.IsNullOrWhiteSpace(field.Name))
                        continue;

                    XElement xField = new XElement("Field");
                    if (string.IsNullOrWhiteSpace(field.Id) == false)
                        xField.Add(new XAttribute("Id", field.Id));

                    xField.Add(new XAttribute("name", field.Name));

                    if (!string.IsNullOrEmpty(field.Value))
                        xField.Value = field.Value;

                    xFields.Add(xField);
                }

                if (xFields.Elements().Count() > 0)
                    xLicense.Add(xFields);
            }

            return xLicense;
        }

        private void WriteRestriction(Restriction restriction, XmlWriter writer)
        {
            ILicenseSerializable serializable = restriction as ILicenseSerializable;

            // Fall back to a registered serializer
            if (serializable == null)
                serializable = RestrictionSerializer.CreateSerializer(restriction);

            if (serializable != null)
                serializable.Write(writer);
        }

        private void LoadCore(string xml)
        {
            XmlLicenseLoader loader = new XmlLicenseLoader(new LicenseFactoryAdapter(this));
            loader.SetLicenseKey(xml);

            licenses = new List<ILicense>(loader.Licenses2);
            document = loader.Document;

            if (signer == null)
                signer = loader.SignatureProvider;

            signature = loader.SignatureValue;
        }

        private int FindIndexOf(ILicense license)
        {
            if (license is null)
                return -1;

            int index = licenses.IndexOf(license);

            if (index != -1 || license.Id is null)
                return index;

            // Find index by license id
            for (int i = 0; i < licenses.Count; i++)
                if (licenses[i].Id == license.Id)
                    return i;

            return index;
        }

        /// <summary>
        /// Validates the signature provider.
        /// </summary>
        /// <returns>Properly defined instance of <see cref="ISignatureProvider"/>.</returns>
        /// <exception cref="InvalidOperationException">Signature provider is not specified.</exception>
        private ISignatureProvider ValidateSignatureProvider()
        {
            if (signer == null)
                throw new InvalidOperationException("Signature provider is not specified.");

            return signer;
        }

        /// <summary>
        /// Validates the signature.
        /// </summary>
        /// <returns>Byte array which represents the signature.</returns>
        /// <exception cref="InvalidOperationException">License does not have a signature.</exception>
        private byte[] ValidateSignature()
        {
            if (HasSignature == false)
                throw new InvalidOperationException("License does not have a signature.");

            return signature;
        }

        /// <summary>
        /// Validates the document.
        /// </summary>
        /// <returns>Properly inialized document</returns>
        /// <exception cref="InvalidOperationException">Document is not defined. Call the <see cref="Sign"/> method first to sign the licenses.</exception>
        private XDocument ValidateDocument()
        {
            if (document == null)
                throw new InvalidOperationException("Document is not defined. Call the Sign method first to sign the licenses.");

            return document;
        }

        #endregion

        #region Nested type: EncodingStringWriter

        private sealed class EncodingStringWriter : StringWriter
        {
            private readonly Encoding encoding;

            public EncodingStringWriter(StringBuilder sb, Encoding encoding) : base(sb)
            {
                this.encoding = encoding;
            }

            public override Encoding Encoding => encoding;
        }

        #endregion

        #region Nested type: LicenseFactoryAdapter

        private sealed class LicenseFactoryAdapter : LicenseFactoryBase, ICombinedLicenseFactory, ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory
        {
            private XmlLicenseBuilder builder;

            public LicenseFactoryAdapter(XmlLicenseBuilder builder)
            {
                if (builder == null)
                    throw new ArgumentNullException(nameof(builder));

                this.builder = builder;
            }

            public Restriction CreateRestriction(string type, string restrictionXml) => CreateRestriction(type);

            public override Restriction CreateRestrictionByName(string type)
            {
                CreateCustomRestrictionEventArgs e = new CreateCustomRestrictionEventArgs(type);
                builder.InvokeCreateCustomRestriction(e);
                return e.Restriction;
            }

            public override ISignatureProvider CreateSignatureProviderByName(string type)
            {
                CreateCustomSignatureProviderEventArgs e = new CreateCustomSignatureProviderEventArgs(type);
                builder.InvokeCreateCustomSignatureProvider(e);
                return e.SignatureProvider;
            }
        }

        #endregion
    }
}
