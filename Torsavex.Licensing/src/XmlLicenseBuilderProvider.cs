/*
 * Supplies XmlLicenseBuilder instances, a new one for each GetLicenseBuilder call.
 */
using Torsavex.Licensing;

internal sealed class XmlLicenseBuilderProvider : ILicenseBuilderProvider<XmlLicense>, ILicenseBuilderProvider
{
	public ILicenseBuilder GetLicenseBuilder()
	{
		return new XmlLicenseBuilder();
	}

	public XmlLicenseBuilderProvider()
	{
	}
}
