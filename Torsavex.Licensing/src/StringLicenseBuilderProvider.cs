/*
 * Supplies a fresh StringLicenseBuilder object on every request for a license builder.
 */
using Torsavex.Licensing;

internal sealed class StringLicenseBuilderProvider : ILicenseBuilderProvider<StringLicense>, ILicenseBuilderProvider
{
	public ILicenseBuilder GetLicenseBuilder()
	{
		return new StringLicenseBuilder();
	}
}
