/*
 * Turns an XML license string into license objects and reads the signature that comes with them.
 * SetLicenseKey parses the text, and ProcessMultipleLicense rebuilds the license list with one
 * XmlLicense per matching element, each filled in by the ProcessLicense* helpers. It then looks
 * for a signature element directly under the root. A signature in the XML-DSig namespace is read
 * through XmlDigitalSignature; any other kind is read by ProcessLicense, which gets a provider
 * from the factory and decodes the signature value. The properties return whatever the last
 * SetLicenseKey call left in the shared fields, so they are empty or null until it has run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Torsavex.Licensing;

/// <summary>
/// Loads licenses and their signature from an XML license document
/// </summary>
internal sealed class XmlLicenseLoader : ILicenseStore
{
	#region Properties

	/// <summary>
	/// Specifies signature provider for the license document
	/// </summary>
	public ISignatureProvider SignatureProvider
	{
		get
		{
			return _signatureProvider;
		}
	}

	/// <summary>
	/// Signed hash value
	/// </summary>
	public byte[] SignatureValue
	{
		get
		{
			return _signature;
		}
	}

	/// <summary>
	/// The raw XML document of the licenses
	/// </summary>
	public XDocument Document
	{
		get
		{
			return _document;
		}
	}

	/// <summary>
	/// Licenses read from the document
	/// </summary>
	public IList<ILicense> Licenses2
	{
		get
		{
			return _licenses;
		}
	}

	/// <summary>
	/// Exposes the same list as Licenses2 through the store interface, so both see every change
	/// SetLicenseKey makes.
	/// </summary>
	IEnumerable<ILicense> ILicenseStore.Licenses
	{
		get
		{
			return _licenses;
		}
	}

	#endregion

	#region Constructor

	/// <summary>
	/// Initializes an instance of the XmlLicenseLoader
	/// </summary>
	public XmlLicenseLoader(ICombinedLicenseFactory licenseRuleProvider)
	{
		// The factory is required because fields, features, restrictions and signature providers
		// are all created through it.
		if (null == licenseRuleProvider)
		{
			throw new ArgumentNullException(StringDecoder.DecodeString("save", 61843));
		}
		_licenses = new List<ILicense>();
		_licenseRuleProvider = licenseRuleProvider;
	}

	#endregion

	#region Internal

	/// <summary>
	/// Loads the licenses from an XML string
	/// </summary>
	/// <param name="xmlLicense">A string which represents a license</param>
	public void SetLicenseKey(string xmlLicense)
	{
		if (null == xmlLicense)
		{
			throw new ArgumentNullException(StringDecoder.DecodeString("save", 60470));
		}

		try
		{
			// LoadOptions.None drops insignificant whitespace and line information, and this
			// affects the text that ProcessXmlDocumentSignature later rebuilds.
			var document = XDocument.Parse(xmlLicense, LoadOptions.None);
			// The document is stored only after processing succeeds. On failure, _document keeps
			// its earlier value, but _licenses may already have been cleared and partly refilled.
			ProcessMultipleLicense(document, xmlLicense);
			_document = document;
		}
		catch (Exception exception)
		{
			// Licensing exceptions are rethrown unchanged. Any other failure is wrapped as
			// BadLicenseFormat, including XML parse errors, the InvalidOperationException for a
			// nameless field, NotSupportedException and a bad Base64 signature.
			if (exception is TorsavexLicenseException)
			{
				throw;
			}

			throw LicenseFailureCatalog.BadLicenseFormat.CreateException(exception);
		}
	}

	private void ProcessMultipleLicense(XDocument document, string licenseString)
	{
		// The list is cleared on each load, but _signatureProvider and _signature are not. A
		// document without a signature element keeps the values from an earlier call.
		_licenses.Clear();

		// Descendants finds license elements at any depth, in document order. For example, two
		// such elements produce two entries in _licenses.
		foreach (var licenseNode in document.Descendants(StringDecoder.DecodeString("save", 57465)))
		{
			_licenses.Add(ProcessLicenseNode(licenseNode, licenseString));
		}

		// The signature is looked up only as a direct child of the root element, not inside each
		// license.
		var first = GetSignatureElement(document.Root);
		if (null == first)
		{
			return;
		}

		// An XML-DSig signature covers the whole document. Any other signature element is handed
		// to ProcessLicense.
		if (first.Name.NamespaceName == XmlDigitalSignature.XmlDSigNamespace)
		{
			ProcessXmlDocumentSignature(document);
			return;
		}

		ProcessLicense(first);
	}

	private XmlLicense ProcessLicenseNode(XElement licenseNode, string licenseString)
	{
		// Each license keeps the complete source string, not just the text of its own element.
		var license = new XmlLicense(licenseString);

		license.Id = Utilities.GetAttributeValue(licenseNode, StringDecoder.DecodeString("save", 60029));
		license.Type = Utilities.GetAttributeValue(licenseNode, StringDecoder.DecodeString("save", 60811));
		// The dates are nullable, so a missing attribute leaves the date unset rather than
		// failing.
		license.IssueDate = GetDateTime(licenseNode, StringDecoder.DecodeString("save", 62326));
		license.ExpireDate = GetDateTime(licenseNode, StringDecoder.DecodeString("save", 59729));
		license.SupportExpireDate = GetDateTime(licenseNode, StringDecoder.DecodeString("save", 61795));
		ProcessLicenseBody(licenseNode, license);
		ProcessLicenseProduct(licenseNode, license);
		ProcessLicenseAssemblies(licenseNode, license.Assemblies);
		ProcessLicenseType(licenseNode, license.Components);
		ProcessLicenseTags(licenseNode, license.Restrictions);
		ProcessLicenseFeatures(licenseNode, license.Features);
		ProcessLicenseFields(licenseNode, license.Fields);

		return license;
	}

	private void ProcessLicenseTags(XElement licenseNode, ICollection<Restriction> restrictions)
	{
		var tagsNode = licenseNode.Element(StringDecoder.DecodeString("save", 62063));
		if (tagsNode != null)
		{
			foreach (var tagNode in tagsNode.Descendants(StringDecoder.DecodeString("save", 59272)))
			{
				var restriction = GetRestrictionFromElement(tagNode);
				if (null == restriction)
				{
					continue;
				}

				// Id and ExpireDate are assigned after the restriction has deserialized itself, so
				// these attribute values override anything Read set.
				restriction.Id = Utilities.GetAttributeValue(tagNode, StringDecoder.DecodeString("save", 59258));
				restriction.ExpireDate = Utilities.GetAttributeDateTime(tagNode, StringDecoder.DecodeString("save", 62325));
				restrictions.Add(restriction);
			}
		}
	}

	private void ProcessLicenseType(XElement licenseNode, ICollection<string> components)
	{
		var componentsNode = licenseNode.Element(StringDecoder.DecodeString("save", 58809));
		if (null == componentsNode)
		{
			return;
		}
		// Only direct children count. XElement.Value is the concatenated text and is an empty
		// string when there is none, so empty elements still add an empty component.
		foreach (var componentNode in componentsNode.Elements())
		{
			if (componentNode.Value != null)
			{
				components.Add(componentNode.Value);
			}
		}
	}

	private void ProcessLicenseBody(XElement licenseNode, XmlLicense license)
	{
		var bodyElement = licenseNode.Element(StringDecoder.DecodeString("save", 58921));
		if (bodyElement == null)
		{
			return;
		}

		// A Licensee is created only when the body element exists. Otherwise license.Licensee is
		// left as XmlLicense initialised it.
		var licensee = new Licensee();
		licensee.Id = Utilities.GetAttributeValue(bodyElement, StringDecoder.DecodeString("save", 62711));
		licensee.Name = Utilities.GetAttributeValue(bodyElement, StringDecoder.DecodeString("save", 57361));
		licensee.Company = Utilities.GetAttributeValue(bodyElement, StringDecoder.DecodeString("save", 62939));
		licensee.Url = Utilities.GetAttributeValue(bodyElement, StringDecoder.DecodeString("save", 61888));
		licensee.ContactInfo = Utilities.GetAttributeValue(bodyElement, StringDecoder.DecodeString("save", 61770));
		licensee.Data = Utilities.GetElementBytes(bodyElement, StringDecoder.DecodeString("save", 60845));

		license.Licensee = licensee;
	}

	private void ProcessLicenseProduct(XElement licenseNode, XmlLicense license)
	{
		var productElement = licenseNode.Element(StringDecoder.DecodeString("save", 62077));
		if (productElement == null)
		{
			return;
		}

		var product = new Product();
		product.Id = Utilities.GetAttributeValue(productElement, StringDecoder.DecodeString("save", 60358));
		product.Name = Utilities.GetAttributeValue(productElement, StringDecoder.DecodeString("save", 58188));
		product.Version = Utilities.GetAttributeValue(productElement, StringDecoder.DecodeString("save", 60744));
		product.Url = Utilities.GetAttributeValue(productElement, StringDecoder.DecodeString("save", 58885));
		product.Copyright = Utilities.GetAttributeValue(productElement, StringDecoder.DecodeString("save", 60608));
		product.Description = Utilities.GetElementValue(productElement, StringDecoder.DecodeString("save", 60393));

		license.Product = product;
	}

	private void ProcessLicenseFields(XElement licenseNode, ICollection<Field> fields)
	{
		var fieldsNode = licenseNode.Element(StringDecoder.DecodeString("save", 62607));
		if (fieldsNode == null)
		{
			return;
		}
		foreach (var fieldNode in fieldsNode.Elements())
		{
			var fieldName = Utilities.GetAttributeValue(fieldNode, StringDecoder.DecodeString("save", 62346));
			// A field without a name attribute aborts the whole load, and SetLicenseKey reports it
			// as a bad license format.
			if (string.IsNullOrEmpty(fieldName))
			{
				throw new InvalidOperationException(StringDecoder.DecodeString("save", 59300));
			}

			var field = _licenseRuleProvider.CreateField(fieldName);
			field.Id = Utilities.GetAttributeValue(fieldNode, StringDecoder.DecodeString("save", 62200));
			// The value is all text inside the field element, including text of any nested
			// elements.
			field.Value = fieldNode.Value;

			fields.Add(field);
		}
	}

	private void ProcessLicenseFeatures(XElement licenseNode, ICollection<Feature> features)
	{
		var featureesNode = licenseNode.Element(StringDecoder.DecodeString("save", 63087));
		if (featureesNode == null)
		{
			return;
		}
		foreach (var featureNode in featureesNode.Elements())
		{
			var featureName = Utilities.GetAttributeValue(featureNode, StringDecoder.DecodeString("save", 57632));
			// As with fields, a nameless feature stops the load instead of being skipped.
			if (string.IsNullOrEmpty(featureName))
			{
				throw new InvalidOperationException(StringDecoder.DecodeString("save", 61896));
			}

			var feature = _licenseRuleProvider.CreateFeature(featureName);
			feature.Id = Utilities.GetAttributeValue(featureNode, StringDecoder.DecodeString("save", 63010));
			feature.ExpireDate = Utilities.GetAttributeDateTime(featureNode, StringDecoder.DecodeString("save", 59701));
			feature.Description = Utilities.GetElementValue(featureNode, StringDecoder.DecodeString("save", 60919));
			feature.Data = Utilities.GetElementBytes(featureNode, StringDecoder.DecodeString("save", 60104));
			feature.Key = Utilities.GetElementBytes(featureNode, StringDecoder.DecodeString("save", 63304));

			features.Add(feature);
		}
	}

	private Restriction GetRestrictionFromElement(XElement restrictionNode)
	{
		// The restriction type is read from a namespace-qualified attribute, so an attribute with
		// the same local name in another namespace is not found.
		var restrictionAttribute = restrictionNode.Attribute(XName.Get(StringDecoder.DecodeString("save", 60342),
			StringDecoder.DecodeString("save", 62359)));
		if (restrictionAttribute == null)
		{
			throw new TorsavexLicenseException(LicenseStatus.BadRestrictionFormat);
		}

		var restrictionName = restrictionAttribute.Value;
		// The factory receives the restriction's name and the restriction element's full XML,
		// including its children.
		var restriction = _licenseRuleProvider.CreateRestriction(restrictionName, restrictionNode.ToString());
		if (restriction == null)
		{
			throw new TorsavexLicenseException(string.Format(
				StringDecoder.DecodeString("save", 59788), restrictionName));
		}

		// Restrictions that cannot read XML themselves fall back to a serializer from
		// RestrictionSerializer. If neither exists, the restriction is returned with only the Id
		// and ExpireDate set by the caller.
		var reader = restriction as ILicenseSerializable;
		if (null == reader)
		{
			reader = RestrictionSerializer.CreateSerializer(restriction);
		}

		if (null != reader)
		{
			// The reader starts at the restriction element itself, so Read sees its attributes and
			// children.
			using (var xmlReader = restrictionNode.CreateReader())
			{
				reader.Read(xmlReader);
			}
		}

		return restriction;
	}

	/// <summary>
	/// Returns the signature element of the given element
	/// </summary>
	public static XElement GetSignatureElement(XElement element)
	{
		if (element == null)
		{
			return null;
		}

		// An unqualified element name is tried first, then the same local name in the XML-DSig
		// namespace. The first match wins.
		var first = element.Element(StringDecoder.DecodeString("save", 60726));
		if (first != null)
		{
			return first;
		}

		return element.Element(XName.Get(
			StringDecoder.DecodeString("save", 60726), XmlDigitalSignature.XmlDSigNamespace));
	}

	/// <summary>
	/// Reads the signature of a signed xml document
	/// </summary>
	private void ProcessXmlDocumentSignature(XDocument document)
	{
		// Verification data is built from document.ToString(), which is the re-serialized tree
		// rather than the original input string.
		var signedDocument = XmlDigitalSignature.CreateFromSignedXml(document.ToString());
		_signatureProvider = signedDocument;
		_signature = signedDocument.SignatureValue;
	}

	/// <summary>
	/// Reads the signature provider and the signature value
	/// </summary>
	private void ProcessLicense(XElement signatureElement)
	{
		// Without this child element, the signature element is ignored and no provider or
		// signature is set.
		var rootNode = signatureElement.Element(StringDecoder.DecodeString("save", 61108));

		if (null == rootNode)
		{
			return;
		}

		// A missing algorithm attribute throws a licensing exception, which SetLicenseKey passes
		// on unwrapped.
		var algorithmName = Utilities.GetAttributeValue(rootNode, StringDecoder.DecodeString("save", 61566));

		if (null == algorithmName)
		{
			throw new TorsavexLicenseException(StringDecoder.DecodeString("save", 57476));
		}
		var signatureProvider = GetSignatureProvider(algorithmName);
		if (null == signatureProvider)
		{
			// The factory returns null for an algorithm it does not know, and this becomes
			// NotSupportedException. SetLicenseKey then wraps it as BadLicenseFormat.
			throw new NotSupportedException(string.Format(StringDecoder.DecodeString("save", 58865), algorithmName));
		}

		// The provider reads the whole signature element, not only the element that named the
		// algorithm.
		using (var xmlReader = signatureElement.CreateReader())
		{
			ReadSignatureProviderXml(signatureProvider, xmlReader);
		}

		_signatureProvider = signatureProvider;

		var signatureNode = signatureElement.Element(StringDecoder.DecodeString("save", 57453));
		if (null != signatureNode)
		{
			// The element text must be valid Base64. If it is not, FormatException reaches
			// SetLicenseKey and is reported as a bad format. If the element is missing, _signature
			// keeps its previous value.
			_signature = Convert.FromBase64String(signatureNode.Value);
		}
	}

	private ISignatureProvider GetSignatureProvider(string algorithmName)
	{
		var provider = _licenseRuleProvider.CreateSignatureProvider(algorithmName);

		return provider;
	}

	/// <summary>
	/// Providers that do not implement ILicenseSerializable are used as the factory created them,
	/// with no configuration read from XML.
	/// </summary>
	private static void ReadSignatureProviderXml(ISignatureProvider provider, XmlReader xmlReader)
	{
		var reader = provider as ILicenseSerializable;

		if (null != reader)
		{
			reader.Read(xmlReader);
		}
	}

	#region Methods to work with nodes, attributes and others elements

	private DateTime? GetDateTime(XElement src, string attr)
	{
		return Utilities.GetAttributeDateTime(src, attr);
	}

	private void ProcessLicenseAssemblies(XElement element, ICollection<string> assemblies)
	{
		// Matching elements are collected from anywhere inside the license element. The four
		// attributes of each are combined through ConnectionString, and its ToString text is added
		// to the assemblies.
		foreach (var node in element.Descendants(StringDecoder.DecodeString("save", 61018)))
		{
			var connectionString = new ConnectionString();
			connectionString.Server = Utilities.GetAttributeValue(node, StringDecoder.DecodeString("save", 61301));
			connectionString.UserId = Utilities.GetAttributeValue(node, StringDecoder.DecodeString("save", 60574));
			connectionString.Password = Utilities.GetAttributeValue(node, StringDecoder.DecodeString("save", 59324));
			connectionString.Database = Utilities.GetAttributeValue(node, StringDecoder.DecodeString("save", 59432));
			assemblies.Add(connectionString.ToString());
		}
	}

	#endregion

	#endregion

	#region Fields

	/// <summary>
	/// The factory is set once in the constructor and is used for every field, feature, restriction
	/// and signature provider created.
	/// </summary>
	private readonly ICombinedLicenseFactory _licenseRuleProvider;
	/// <summary>
	/// This list is created once and reused: each load clears and refills it, and both license
	/// properties return it directly.
	/// </summary>
	private readonly List<ILicense> _licenses;
	/// <summary>
	/// _signatureProvider and _signature are set only when the document carries a matching
	/// signature element.
	/// </summary>
	private ISignatureProvider _signatureProvider;
	private XDocument _document;
	private byte[] _signature;

	#endregion
}
