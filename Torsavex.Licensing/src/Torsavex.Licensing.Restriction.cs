/*
 * Turns license restrictions and license XML into serialized forms. CreateSerializer picks a
 * serializer from a restriction's runtime type. RestrictionSerializer reads the attributes every
 * restriction shares and the text content of an element, and TrialRestrictionSerializer builds on
 * both to read and write trial limits. LicenseXmlConverter copies XML node by node into UTF-16
 * bytes with no declaration or indentation, leaving out one top-level element's subtree.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Torsavex.Licensing;

internal class RestrictionSerializer
{
	private readonly Restriction restriction;

	/// <summary>
	/// Type checks run in order and the first match wins. A restriction of any other type gets
	/// null, so callers must handle a missing serializer.
	/// </summary>
	public static ILicenseSerializable CreateSerializer(Restriction restriction)
	{
		if (restriction is BetaRestriction)
		{
			return new BetaRestrictionSerializer((BetaRestriction)restriction);
		}
		if (restriction is DomainRestriction)
		{
			return new ConstantProvider((DomainRestriction)restriction);
		}
		if (restriction is HardwareRestriction)
		{
			return new HardwareRestrictionSerializer((HardwareRestriction)restriction);
		}
		if (restriction is TrialRestriction)
		{
			return new TrialRestrictionSerializer((TrialRestriction)restriction);
		}
		if (restriction is UsageRestriction)
		{
			return new UsageRestrictionSerializer((UsageRestriction)restriction);
		}
		return null;
	}

	public RestrictionSerializer(Restriction restriction)
	{
		this.restriction = restriction;
	}

	/// <summary>
	/// Expects the reader to be on an attribute. Returns true when the attribute was one of the two
	/// shared fields and has been stored, and false so the caller can try its own names.
	/// </summary>
	public bool ReadLicenseInfo(XmlReader reader)
	{
		string name = reader.Name;
		if (name != null)
		{
			if (name == StringDecoder.DecodeString("", 63027))
			{
				restriction.Id = reader.Value;
				return true;
			}
			if (name == StringDecoder.DecodeString("", 57680))
			{
				// The offset is parsed and then dropped, so the stored value is the clock time as
				// written. A malformed value throws FormatException.
				restriction.ExpireDate = XmlConvert.ToDateTimeOffset(reader.Value).DateTime;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// MoveToElement brings the reader back from an attribute to its element first. Text, CDATA and
	/// whitespace nodes are then joined until any other node appears, for example
	/// "ab&lt;![CDATA[c]]&gt;" gives "abc". A comment or child element ends the text, and the
	/// reader stays on that node.
	/// </summary>
	public string ReadTerms(XmlReader reader)
	{
		reader.MoveToElement();
		if (reader.NodeType == XmlNodeType.Element)
		{
			if (reader.IsEmptyElement)
			{
				return string.Empty;
			}
			if (!reader.Read())
			{
				throw new InvalidOperationException(StringDecoder.DecodeString("", 60870));
			}
			if (reader.NodeType == XmlNodeType.EndElement)
			{
				return string.Empty;
			}
		}
		StringBuilder builder = new StringBuilder();
		while (reader.NodeType == XmlNodeType.Text
			|| reader.NodeType == XmlNodeType.SignificantWhitespace
			|| reader.NodeType == XmlNodeType.CDATA
			|| reader.NodeType == XmlNodeType.Whitespace)
		{
			builder.Append(reader.Value);
			if (!reader.Read())
			{
				break;
			}
		}
		return builder.ToString();
	}
}

internal sealed class LicenseXmlConverter
{
	/// <summary>
	/// Set on entering the excluded element and kept across nodes until its end tag is seen, so
	/// each node inside it is dropped.
	/// </summary>
	private bool skipping;

	public byte[] ToBytes(XContainer container)
	{
		using (XmlReader reader = container.CreateReader())
		{
			return Serialize(reader);
		}
	}

	public byte[] ToBytes(string xml)
	{
		XmlReaderSettings settings = new XmlReaderSettings();
		// Only this overload tells the reader to drop comments and processing instructions; an
		// XContainer reader passes processing instructions through.
		settings.IgnoreComments = true;
		settings.IgnoreProcessingInstructions = true;
		using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
		{
			return Serialize(reader);
		}
	}

	private byte[] Serialize(XmlReader reader)
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.OmitXmlDeclaration = true;
		settings.Encoding = Encoding.Unicode;
		MemoryStream stream = new MemoryStream();
		settings.Indent = false;
		using (XmlWriter writer = XmlWriter.Create(stream, settings))
		{
			while (reader.Read())
			{
				CopyNode(reader, writer);
			}
		}
		// Read only after the using block, because disposing the writer flushes its buffered
		// output into the stream.
		return stream.ToArray();
	}

	private void CopyNode(XmlReader reader, XmlWriter writer)
	{
		if (skipping)
		{
			// Skipping stops at the first end tag with this local name, at whatever depth it
			// appears.
			if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == StringDecoder.DecodeString("", 63257))
			{
				skipping = false;
			}
			return;
		}
		switch (reader.NodeType)
		{
			// Comments, insignificant whitespace and the XML declaration fall here and are not
			// written.
			default:
				return;
			case XmlNodeType.Element:
				if (reader.Depth == 1 && reader.LocalName == StringDecoder.DecodeString("", 63257))
				{
					skipping = true;
					break;
				}
				writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
				writer.WriteAttributes(reader, true);
				// An empty element produces no EndElement node, so it has to be closed here.
				if (reader.IsEmptyElement)
				{
					writer.WriteEndElement();
				}
				break;
			case XmlNodeType.Text:
				writer.WriteString(reader.Value);
				break;
			case XmlNodeType.SignificantWhitespace:
				writer.WriteWhitespace(reader.Value);
				break;
			case XmlNodeType.CDATA:
				writer.WriteCData(reader.Value);
				break;
			case XmlNodeType.EntityReference:
				writer.WriteEntityRef(reader.Name);
				break;
			case XmlNodeType.ProcessingInstruction:
				writer.WriteProcessingInstruction(reader.Name, reader.Value);
				break;
			case XmlNodeType.DocumentType:
				writer.WriteDocType(reader.Name, reader.GetAttribute(StringDecoder.DecodeString("", 60668)), reader.GetAttribute(StringDecoder.DecodeString("", 60337)), reader.Value);
				break;
			case XmlNodeType.EndElement:
				// A full end tag keeps "<a></a>" from being shortened to "<a/>".
				writer.WriteFullEndElement();
				break;
		}
	}
}

internal sealed class TrialRestrictionSerializer : RestrictionSerializer, ILicenseSerializable
{
	private readonly TrialRestriction trialRestriction;

	public TrialRestrictionSerializer(TrialRestriction restriction)
		: base(restriction)
	{
		trialRestriction = restriction;
	}

	/// <summary>
	/// A context that is not an XmlReader is ignored. Otherwise the loop reads to the end of the
	/// input.
	/// </summary>
	public void Read(object context)
	{
		XmlReader reader = context as XmlReader;
		if (reader == null)
		{
			return;
		}
		while (reader.Read())
		{
			if (reader.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			if (reader.Name == StringDecoder.DecodeString("", 59027))
			{
				for (int i = 0; i < reader.AttributeCount; i++)
				{
					reader.MoveToAttribute(i);
					// The base class gets the first chance at each attribute. Names that neither
					// the base class nor this method knows are skipped.
					if (!ReadLicenseInfo(reader))
					{
						string name = reader.Name;
						if (name != null)
						{
							if (name == StringDecoder.DecodeString("", 62451))
							{
								trialRestriction.ExpireDays = XmlConvert.ToInt32(reader.Value);
							}
							else if (name == StringDecoder.DecodeString("", 63518))
							{
								trialRestriction.RunInstances = XmlConvert.ToInt32(reader.Value);
							}
							else if (name == StringDecoder.DecodeString("", 62393))
							{
								trialRestriction.RunCount = XmlConvert.ToInt32(reader.Value);
							}
							else if (name == StringDecoder.DecodeString("", 63227))
							{
								// Expects an xsd:duration, so "PT2H" gives two hours.
								trialRestriction.RunTime = XmlConvert.ToTimeSpan(reader.Value);
							}
						}
					}
				}
			}
			else if (reader.Name == StringDecoder.DecodeString("", 61579))
			{
				trialRestriction.Terms = ReadTerms(reader);
			}
		}
	}

	/// <summary>
	/// Needs an open start element on the writer, because attributes can only follow a start tag.
	/// Terms is written last so that it comes after every attribute.
	/// </summary>
	public void Write(object context)
	{
		XmlWriter writer = context as XmlWriter;
		if (writer == null)
		{
			return;
		}
		// A limit that has no value is left out of the output.
		if (trialRestriction.ExpireDays.HasValue)
		{
			writer.WriteAttributeString(StringDecoder.DecodeString("", 60114), XmlConvert.ToString(trialRestriction.ExpireDays.Value));
		}
		if (trialRestriction.RunInstances.HasValue)
		{
			writer.WriteAttributeString(StringDecoder.DecodeString("", 60940), XmlConvert.ToString(trialRestriction.RunInstances.Value));
		}
		if (trialRestriction.RunCount.HasValue)
		{
			writer.WriteAttributeString(StringDecoder.DecodeString("", 60135), XmlConvert.ToString(trialRestriction.RunCount.Value));
		}
		if (trialRestriction.RunTime.HasValue)
		{
			// Written as an xsd:duration, so 90 minutes becomes "PT1H30M".
			writer.WriteAttributeString(StringDecoder.DecodeString("", 61643), XmlConvert.ToString(trialRestriction.RunTime.Value));
		}
		if (!Utilities.ContainsNoWhitespace(trialRestriction.Terms))
		{
			writer.WriteElementString(StringDecoder.DecodeString("", 63702), trialRestriction.Terms);
		}
	}
}
