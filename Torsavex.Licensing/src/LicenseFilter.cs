/*
 * Narrows a sequence of licenses to those that apply to one type. Filter returns the input
 * unchanged for a null type; otherwise it wraps it in a lazy filter that parses the type's
 * assembly-qualified name once into a target. A license is yielded when it lists no assemblies, or
 * when any listed entry matches the target on Server, Database and Password.
 */
using Torsavex.Licensing;
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class LicenseFilter : IEnumerable<ILicense>, IEnumerable
{
	private IEnumerable licenses;

	private ConnectionString target;

	public static IEnumerable<ILicense> Filter(IEnumerable<ILicense> licenses, Type type)
	{
		if (!(type == null))
		{
			return new LicenseFilter(licenses, type);
		}
		return licenses;
	}

	private LicenseFilter(IEnumerable licenses, Type type)
	{
		if (!(licenses != null))
		{
			throw new ArgumentNullException(StringDecoder.DecodeString("", 59817));
		}
		this.licenses = licenses;
		this.target = NamedConnection.ParseNamedConnection(type.AssemblyQualifiedName).Connection;
	}

	public IEnumerator<ILicense> GetEnumerator()
	{
		foreach (ILicense license in this.licenses)
		{
			if (license.Assemblies == null || license.Assemblies.Count == 0 || this.IsLicensed(license))
			{
				yield return license;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	private bool IsLicensed(ILicense license)
	{
		if (!(license != null))
		{
			throw new ArgumentNullException(StringDecoder.DecodeString("", 63608));
		}
		foreach (string assembly in license.Assemblies)
		{
			ConnectionString entry = ConnectionString.ParseSettings(assembly);
			// Server must equal the target's, ignoring case, or else be a pattern that matches it.
			if (!string.Equals(this.target.Server, entry.Server, StringComparison.OrdinalIgnoreCase))
			{
				if (!AssemblyNamePattern.IsPattern(entry.Server))
				{
					continue;
				}
				if (!new AssemblyNamePattern(entry.Server).IsMatch(this.target.Server))
				{
					continue;
				}
			}
			// A null entry part skips that check; a part the entry sets but the target lacks fails
			// the entry.
			if (entry.Database != null)
			{
				if (this.target.Database == null)
				{
					continue;
				}
				if (!entry.Database.Equals(this.target.Database, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
			}
			if (entry.Password != null)
			{
				if (this.target.Password == null)
				{
					continue;
				}
				// An entry whose Password fails to parse is skipped rather than raising.
				if (!PublicKeyTokenMatcher.TryParse(entry.Password, out var matcher))
				{
					continue;
				}
				if (!matcher.Matches(this.target.Password))
				{
					continue;
				}
			}
			return true;
		}
		return false;
	}
}
