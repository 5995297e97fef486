/*
 * Writes a loosely typed value as ASN.1: null becomes NULL, and parsers and key nodes encode
 * themselves into this writer. Any other type raises IOException.
 */
using System;
using System.IO;

internal sealed class LegacyAsn1Writer : Asn1WriterBase
{
	[Obsolete("Use version taking an Asn1Encodable arg instead")]
	public override void WriteObject(object obj)
	{
		if (obj == null)
		{
			WriteNull();
		}
		else if (obj is Asn1Parser)
		{
			((Asn1Parser)obj).Encode(this);
		}
		else if (obj is KeyNode)
		{
			((KeyNode)obj).ToAsn1Object().Encode(this);
		}
		else
		{
			throw new IOException(StringDecoder.DecodeString("", 58142));
		}
	}
}
