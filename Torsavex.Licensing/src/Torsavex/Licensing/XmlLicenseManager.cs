using Torsavex.Licensing;
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Provides a way to create a license manager for serialized licenses in XML format.
    /// </summary>
    public class XmlLicenseManager : ICreateCustomRestriction, ICreateCustomSignatureProvider
    {
        private ILicenseFactory _licenseFactory;
        private ISignatureProvider _signatureProvider;
        private ILicenseContext _currentContext;
        private EventHandler<CreateCustomRestrictionEventArgs> _createCustomRestriction;
        private EventHandler<CreateCustomSignatureProviderEventArgs> _createCustomSignatureProvider;

        /// <summary>
        /// Occurs when a restriction needs to be created for a custom restriction type.
        /// </summary>
        public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction
        {
            add { _createCustomRestriction += value; }
            remove { _createCustomRestriction -= value; }
        }

        /// <summary>
        /// Raises the <see cref="CreateCustomRestriction"/> event.
        /// </summary>
        /// <param name="ea">A <see cref="CreateCustomRestrictionEventArgs"/> that contains the event data.</param>
        protected virtual void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs ea)
        {
            if (_createCustomRestriction != null)
                _createCustomRestriction(this, ea);
        }

        internal void RaiseCreateCustomRestriction(CreateCustomRestrictionEventArgs e)
        {
            OnCreateCustomRestriction(e);
        }

        /// <summary>
        /// Occurs when a signature provider needs to be created for an unknown signature algorithm.
        /// </summary>
        public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider
        {
            add { _createCustomSignatureProvider += value; }
            remove { _createCustomSignatureProvider -= value; }
        }

        /// <summary>
        /// Raises the <see cref="CreateCustomSignatureProvider"/> event.
        /// </summary>
        /// <param name="ea">A <see cref="CreateCustomSignatureProviderEventArgs"/> that contains the event data.</param>
        protected virtual void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs ea)
        {
            if (_createCustomSignatureProvider != null)
                _createCustomSignatureProvider(this, ea);
        }

        internal void RaiseCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e)
        {
            OnCreateCustomSignatureProvider(e);
        }

        /// <summary>
        /// Gets or sets a <see cref="ILicenseFactory"/> instance used to create built-in license components, such as licenses, restrictions and features.
        /// </summary>
        /// <value>The <see cref="ILicenseFactory"/> instance used to create built-in license components.</value>
        public ILicenseFactory LicenseFactory
        {
            get { return _licenseFactory; }
            set { _licenseFactory = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="ISignatureProvider"/> instance used to verify license signatures.
        /// </summary>
        /// <value>The <see cref="ISignatureProvider"/> used to verify license signatures.</value>
        public ISignatureProvider SignatureProvider
        {
            get { return _signatureProvider; }
            set { _signatureProvider = value; }
        }

        /// <summary>
        /// Gets the current license context.
        /// </summary>
        /// <value>The current <see cref="ILicenseContext"/>.</value>
        public ILicenseContext CurrentContext
        {
            get
            {
                if (_currentContext == null)
                    _currentContext = LicenseServices.Current.LicenseContext;

                return _currentContext;
            }

            set { _currentContext = value; }
        }

        /// <summary>
        /// Determines whether a serialized license is valid.
        /// </summary>
        /// <param name="xml">A serialized license in XML representation.</param>
        /// <returns>true if the license is valid, false otherwise.</returns>
        public bool IsValid(string xml, Type type = null, object instance = null)
        {
            try
            {
                return Validate(xml, type, instance) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates a serialized license, or set of license.
        /// </summary>
        /// <param name="xml">The serialized license in XML format.</param>
        /// <returns>The first valid license.</returns>
        public XmlLicense Validate(string xml, Type type = null, object instance = null)
        {
            if (xml == null)
                throw new ArgumentNullException("License");

            XmlLicenseLoader loader = new XmlLicenseLoader(new ManagerLicenseFactory(this, type, instance));
            loader.SetLicenseKey(xml);

            ISignatureProvider signatureProvider = SignatureProvider;
            if (signatureProvider == null)
                signatureProvider = loader.SignatureProvider;

            if (signatureProvider == null)
                throw LicenseFailureCatalog.NoSignature.CreateException(null);

            byte[] signature = new LicenseXmlConverter().ToBytes(xml);
            if (!signatureProvider.VerifyData(signature, loader.SignatureValue))
                throw LicenseFailureCatalog.InvalidSignature.CreateException(null);

            LicenseChecks.VerifySignatureProvider(signatureProvider, type);

            ILicenseContext context = CurrentContext;
            List<LicenseFailure> failures = new List<LicenseFailure>();

            foreach (XmlLicense license in LicenseFilter.Filter(loader.Licenses2, type))
            {
                LicenseFailure failure = LicenseChecks.ValidateLicense(license, context, type, instance);
                if (failure.IsValid())
                {
                    return license;
                }
                else
                {
                    failures.Add(failure);
                }
            }

            if (failures.Count == 1)
                throw failures[0].CreateException(null);

            if (failures.Count > 1)
                throw LicenseChecks.CreateMultipleLicensesException(failures);

            throw LicenseFailureCatalog.AssemblyNotLicensed.CreateException(null);
        }

        private sealed class ManagerLicenseFactory : LicenseFactoryBase, ICombinedLicenseFactory, ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory
        {
            XmlLicenseManager manager;
            Type type;
            object instance;

            public ManagerLicenseFactory(XmlLicenseManager manager, Type type, object instance)
            {
                if (manager == null)
                    throw new ArgumentNullException("manager");

                this.manager = manager;
                this.instance = instance;
                this.type = type;
            }

            public Restriction CreateRestriction(string type, string restrictionXml)
            {
                ILicenseFactory factory = manager.LicenseFactory;
                Restriction restriction = null;

                if (factory != null)
                    restriction = factory.CreateRestriction(type);

                if (restriction == null)
                    restriction = CreateRestriction(type);

                if (restriction == null && this.type != null)
                    return RestrictionProviderCache.GetRestriction(restrictionXml, manager.CurrentContext, this.type, this.instance);

                return restriction;
            }

            public override Feature CreateFeature(string name)
            {
                ILicenseFactory factory = manager.LicenseFactory;

                if (factory != null)
                    return factory.CreateFeature(name);

                return base.CreateFeature(name);
            }

            public override Field CreateField(string name)
            {
                ILicenseFactory factory = manager.LicenseFactory;

                if (factory != null)
                    return factory.CreateField(name);

                return base.CreateField(name);
            }

            public override Restriction CreateCustomRestriction2(string type)
            {
                CreateCustomRestrictionEventArgs ea = new CreateCustomRestrictionEventArgs(type);
                manager.RaiseCreateCustomRestriction(ea);
                return ea.Restriction;
            }

            public override ISignatureProvider CreateCustomSignatureProvider2(string algorithm)
            {
                ILicenseFactory factory = manager.LicenseFactory;    
                ISignatureProvider sp = null;

                if (factory != null)
                    sp = factory.CreateSignatureProvider(algorithm);

                if (sp == null)
                {
                    CreateCustomSignatureProviderEventArgs ea = new CreateCustomSignatureProviderEventArgs(algorithm);
                    manager.RaiseCreateCustomSignatureProvider(ea);
                    sp = ea.SignatureProvider;
                }

                return sp;
            }
        }
    }
}
