/*
 * Validates a license key string and returns the first license in it that passes its checks. A
 * LicenseManager parses the key, using the nested factory to build restrictions and signature
 * providers. The factory asks this manager's LicenseFactory first and falls back to raising this
 * manager's events. The key's signature is verified before any license is checked. IsValid wraps
 * Validate and turns any failure into false.
 */
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
	public class StringLicenseManager : ICreateCustomRestriction, ICreateCustomSignatureProvider
	{
		/// <summary>
		/// Consulted first by the nested factory. When it is null or returns null, the matching
		/// Create... event is raised instead.
		/// </summary>
		private ILicenseFactory licenseFactory;

		private ISignatureProvider signatureProvider;

		/// <summary>
		/// Filled lazily from LicenseServices.Current the first time CurrentContext is read, unless
		/// set explicitly before then.
		/// </summary>
		private ILicenseContext licenseContext;

		public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction;

		/// <summary>
		/// The handler is copied to a local before the null check, so an unsubscribe between the
		/// check and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs ea)
		{
			EventHandler<CreateCustomRestrictionEventArgs> eventHandler = this.CreateCustomRestriction;
			if (eventHandler != null)
			{
				eventHandler(this, ea);
			}
		}

		/// <summary>
		/// Internal entry point so the nested factory can reach the protected virtual raiser.
		/// </summary>
		internal void RaiseCreateCustomRestriction(CreateCustomRestrictionEventArgs ea)
		{
			this.OnCreateCustomRestriction(ea);
		}

		public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider;

		protected virtual void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs ea)
		{
			EventHandler<CreateCustomSignatureProviderEventArgs> eventHandler = this.CreateCustomSignatureProvider;
			if (eventHandler != null)
			{
				eventHandler(this, ea);
			}
		}

		internal void RaiseCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs ea)
		{
			this.OnCreateCustomSignatureProvider(ea);
		}

		public ILicenseFactory LicenseFactory
		{
			get
			{
				return this.licenseFactory;
			}
			set
			{
				this.licenseFactory = value;
			}
		}

		public ISignatureProvider SignatureProvider
		{
			get
			{
				return this.signatureProvider;
			}
			set
			{
				this.signatureProvider = value;
			}
		}

		public ILicenseContext CurrentContext
		{
			get
			{
				if (this.licenseContext == null)
				{
					this.licenseContext = LicenseServices.Current.LicenseContext;
				}
				return this.licenseContext;
			}
			set
			{
				this.licenseContext = value;
			}
		}

		/// <summary>
		/// Returns true only when Validate returns a license. Every exception Validate throws
		/// becomes false, including the one for a null key and every license-failure exception.
		/// </summary>
		public bool IsValid(string license, Type type = null, object instance = null)
		{
			bool result;
			try
			{
				result = (this.Validate(license, type, instance) != null);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public StringLicense Validate(string licenseKey, Type type = null, object instance = null)
		{
			if (licenseKey == null)
			{
				throw new ArgumentNullException(StringDecoder.DecodeString("", 59226));
			}
			// Load parses the key and calls back into ManagerLicenseFactory for each restriction
			// type and signature key id it meets.
			LicenseManager licenseManager = new LicenseManager(new StringLicenseManager.ManagerLicenseFactory(this, type, instance));
			licenseManager.Load(licenseKey);
			// A provider set on this manager takes precedence over the one the loaded key yields.
			// If neither exists, NoSignature is thrown.
			ISignatureProvider signatureProvider = this.SignatureProvider;
			if (signatureProvider == null)
			{
				signatureProvider = licenseManager.SignatureProvider;
			}
			if (signatureProvider == null)
			{
				throw LicenseFailureCatalog.NoSignature.CreateException(null);
			}
			this.signatureProvider = licenseManager.SignatureProvider;
			LicenseChecks.SetLicenseFactory(signatureProvider, type);
			// SortOutKey and Attributes must verify before any license is examined. A mismatch
			// throws InvalidSignature.
			bool flag = signatureProvider.VerifyData(licenseManager.SortOutKey, licenseManager.Attributes);
			if (!flag)
			{
				throw LicenseFailureCatalog.InvalidSignature.CreateException(null);
			}
			ILicenseContext currentContext = this.CurrentContext;
			List<LicenseFailure> list = new List<LicenseFailure>();
			// Only licenses that pass the type filter are checked, in order. The first one whose
			// failure reports IsValid is returned, and the rest are not examined.
			foreach (ILicense license in LicenseFilter.Filter(licenseManager.InternalLicenses, type))
			{
				StringLicense stringLicense = (StringLicense)license;
				LicenseFailure licenseFailure = LicenseChecks.ValidateLicense(stringLicense, currentContext, type, instance);
				if (licenseFailure.IsValid())
				{
					return stringLicense;
				}
				list.Add(licenseFailure);
			}
			// One failure is rethrown as its own exception and several are merged. With zero
			// candidates after filtering, AssemblyNotLicensed is thrown.
			if (list.Count == 1)
			{
				throw list[0].CreateException(null);
			}
			if (list.Count > 1)
			{
				throw LicenseChecks.BuildMultipleException(list);
			}
			throw LicenseFailureCatalog.AssemblyNotLicensed.CreateException(null);
		}

		public StringLicenseManager()
		{
		}

		private sealed class ManagerLicenseFactory : LicenseFactoryBase
		{
			private StringLicenseManager stringLicenseManager;

			private Type type;

			private object instance;

			public ManagerLicenseFactory(StringLicenseManager stringLicenseManager, Type type, object instance)
			{
				if (stringLicenseManager == null)
				{
					throw new ArgumentNullException(StringDecoder.DecodeString("", 61533));
				}
				this.stringLicenseManager = stringLicenseManager;
				this.type = type;
				this.instance = instance;
			}

			/// <summary>
			/// For example, if LicenseFactory is null, the event is raised with the type name. A
			/// handler that leaves Restriction unset yields null.
			/// </summary>
			public override Torsavex.Licensing.Restriction CreateRestriction(string type)
			{
				Torsavex.Licensing.Restriction restriction = null;
				ILicenseFactory factory = this.stringLicenseManager.LicenseFactory;
				if (factory != null)
				{
					restriction = factory.CreateRestriction(type);
				}
				if (restriction == null)
				{
					CreateCustomRestrictionEventArgs createCustomRestrictionEventArgs = new CreateCustomRestrictionEventArgs(type);
					this.stringLicenseManager.RaiseCreateCustomRestriction(createCustomRestrictionEventArgs);
					restriction = createCustomRestrictionEventArgs.Restriction;
				}
				return restriction;
			}

			/// <summary>
			/// Resolves in the same order as CreateRestriction, keyed by keyId. The result is null
			/// when no handler supplies a provider.
			/// </summary>
			public override Torsavex.Licensing.ISignatureProvider CreateSignatureProvider(string keyId)
			{
				Torsavex.Licensing.ISignatureProvider signatureProvider = null;
				ILicenseFactory factory = this.stringLicenseManager.LicenseFactory;
				if (factory != null)
				{
					signatureProvider = factory.CreateSignatureProvider(keyId);
				}
				if (signatureProvider == null)
				{
					CreateCustomSignatureProviderEventArgs createCustomSignatureProviderEventArgs = new CreateCustomSignatureProviderEventArgs(keyId);
					this.stringLicenseManager.RaiseCreateCustomSignatureProvider(createCustomSignatureProviderEventArgs);
					signatureProvider = createCustomSignatureProviderEventArgs.SignatureProvider;
				}
				return signatureProvider;
			}
		}
	}
}
