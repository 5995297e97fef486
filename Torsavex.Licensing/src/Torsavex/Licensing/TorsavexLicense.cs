/*
 * Abstract base for license objects: it keeps the descriptive data in plain auto-properties,
 * creates the collection properties once in the constructor so they are never null, and leaves
 * LicenseKey to derived classes. Disposal follows the standard pattern, with an empty virtual
 * Dispose(bool) for subclasses.
 */
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
	public abstract class TorsavexLicense : ILicense, IDisposable
	{
		#region Public Properties


		public string Id { get; set; }
		public string Type { get; set; }
		public DateTime? IssueDate { get; set; }
		public DateTime? ExpireDate { get; set; }
		public DateTime? SupportExpireDate { get; set; }
		public Licensee Licensee { get; set; }
		public Product Product { get; set; }
		public ICollection<string> Assemblies { get; }
		public ICollection<string> Components { get; }
		public ICollection<Feature> Features { get; }

		public ICollection<Field> Fields { get; }

		public ICollection<Restriction> Restrictions { get; }
		public abstract string LicenseKey
		{
			get;
		}

		#endregion Public Properties
		#region Constructors

		protected TorsavexLicense()
		{
			Assemblies = new List<string>();
			Features = new List<Feature>();
			Restrictions = new RestrictionCollection();
			Components = new List<string>();
			Fields = new List<Field>();
		}

		#endregion Constructors
		#region Destructors

		~TorsavexLicense()
		{
			Dispose(false);
		}

		#endregion Destructors
		#region Public Methods
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion Public Methods
		#region Protected Methods

		/// <summary>
		/// Called with true from Dispose and with false from the finalizer; overrides should
		/// release managed resources only when disposing is true.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{ }

		#endregion Protected Methods
	}
}
