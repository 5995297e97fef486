/*
 * Adapts an ILicense to the System.ComponentModel.License base class so it can be returned where
 * that type is expected, and forwards every property read and write to the wrapped instance.
 * Disposing the wrapper also disposes the wrapped license when that license implements
 * IDisposable. Finalization leaves the wrapped object alone.
 */
using System;
using System.ComponentModel;
using Torsavex.Licensing;

sealed class LicenseWrapper : System.ComponentModel.License, ILicense
{
	/// <summary>
	/// Wrapped license; it is assigned only in the constructor, which rejects null, so it is never
	/// null afterwards.
	/// </summary>
	ILicense License;

	public LicenseWrapper(ILicense license)
	{
		if (license == null)
			throw new ArgumentNullException("license");

		License = license;
	}

	~LicenseWrapper()
	{
		Dispose(false);
	}

	public override void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only explicit disposal (disposing true) reaches the wrapped object; the finalizer passes
	/// false because other managed objects must not be touched during finalization.
	/// </summary>
	void Dispose(bool disposing)
	{
		if (disposing && (License is IDisposable))
			((IDisposable)License).Dispose();
	}

	public override string LicenseKey
	{
		get { return License.LicenseKey; }
	}

	/// <summary>
	/// Returns whatever collection the wrapped license returns; no copy is made here, so callers
	/// work on the same object the wrapped getter hands out.
	/// </summary>
	public System.Collections.Generic.ICollection<string> Assemblies
	{
		get { return License.Assemblies; }
	}

	public System.Collections.Generic.ICollection<string> Components
	{
		get { return License.Components; }
	}

	public DateTime? ExpireDate
	{
		get
		{
			return License.ExpireDate;
		}
		set
		{
			License.ExpireDate = value;
		}
	}

	public DateTime? SupportExpireDate
	{
		get
		{
			return License.SupportExpireDate;
		}
		set
		{
			License.SupportExpireDate = value;
		}
	}

	public System.Collections.Generic.ICollection<Torsavex.Licensing.Feature> Features
	{
		get { return License.Features; }
	}

	public System.Collections.Generic.ICollection<Torsavex.Licensing.Field> Fields
	{
		get { return License.Fields; }
	}

	public string Id
	{
		get
		{
			return License.Id;
		}
		set
		{
			License.Id = value;
		}
	}

	public DateTime? IssueDate
	{
		get
		{
			return License.IssueDate;
		}
		set
		{
			License.IssueDate = value;
		}
	}

	public Torsavex.Licensing.Licensee Licensee
	{
		get
		{
			return License.Licensee;
		}
		set
		{
			License.Licensee = value;
		}
	}

	public Torsavex.Licensing.Product Product
	{
		get
		{
			return License.Product;
		}
		set
		{
			License.Product = value;
		}
	}

	public System.Collections.Generic.ICollection<Torsavex.Licensing.Restriction> Restrictions
	{
		get { return License.Restrictions; }
	}

	public string Type
	{
		get
		{
			return License.Type;
		}
		set
		{
			License.Type = value;
		}
	}
}
