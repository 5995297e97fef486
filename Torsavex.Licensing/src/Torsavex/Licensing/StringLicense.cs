/*
 * Holds one license's data: id, type, dates, licensee, product, and collections of assemblies,
 * components, features, fields and restrictions. Every constructor funnels into the three-argument
 * one, which stores the raw license text with an optional type and instance and creates each
 * collection empty. IsTrial and IsBeta are not stored but worked out by looking up restrictions.
 * Dispose and the finalizer clear only the text, type and instance references.
 */
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    public class StringLicense : ILicense
    {
        /// <summary>
        /// The default value of the masking length.
        /// </summary>
        public static int DefaultMaskSize = 1;

        private string _id;
        private string _licenseKey;
        private Type _type;
        private object _instance;
        /// <summary>
        /// Set to the UTC time when the object is created; with no setter, Timestamp always reports
        /// that creation time.
        /// </summary>
        private DateTime _timestamp = DateTime.UtcNow;
        private DateTime? _issueDate;
        private DateTime? _expireDate;
        private DateTime? _supportExpireDate;
        private string _licenseType;
        private Licensee _licensee;
        private Product _product;
        private List<string> _components;
        private List<string> _assemblies;
        private ICollection<Feature> _features;
        private ICollection<Field> _fields;


        /// <summary>
        /// Readonly fixes only the collection reference; its contents change through the
        /// Restrictions property.
        /// </summary>
        private readonly RestrictionCollection _restrictions;

        public string LicenseKey { get => _licenseKey; }
        public DateTime Timestamp { get => _timestamp; }

        /// <summary>
        /// True whenever the restriction collection finds an entry for "trial", as for IsBeta with
        /// "beta".
        /// </summary>
        public bool IsTrial
        {
            get
            {
                return this._restrictions.Find("trial") != null;
            }
        }

        public bool IsBeta
        {
            get
            {
                return this._restrictions.Find("beta") != null;
            }
        }

        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public DateTime? IssueDate
        {
            get
            {
                return this._issueDate;
            }
            set
            {
                this._issueDate = value;
            }
        }

        public DateTime? ExpireDate
        {
            get
            {
                return this._expireDate;
            }
            set
            {
                this._expireDate = value;
            }
        }

        public DateTime? SupportExpireDate
        {
            get
            {
                return this._supportExpireDate;
            }
            set
            {
                this._supportExpireDate = value;
            }
        }

        public string Type
        {
            get
            {
                return this._licenseType;
            }
            set
            {
                this._licenseType = value;
            }
        }

        public Licensee Licensee
        {
            get
            {
                return this._licensee;
            }
            set
            {
                this._licensee = value;
            }
        }

        public Product Product
        {
            get
            {
                return this._product;
            }
            set
            {
                this._product = value;
            }
        }

        public ICollection<string> Assemblies
        {
            get
            {
                return this._assemblies;
            }
        }

        public ICollection<string> Components
        {
            get
            {
                return this._components;
            }
        }

        public ICollection<Feature> Features
        {
            get
            {
                return this._features;
            }
        }

        public ICollection<Field> Fields
        {
            get
            {
                return this._fields;
            }
        }

        /// <summary>
        /// Returns the collection itself, not a copy, so callers such as GenerateSerial add
        /// restrictions straight to this license.
        /// </summary>
        public ICollection<Restriction> Restrictions
        {
            get
            {
                return this._restrictions;
            }
        }

        /// <summary>
        /// Passes an empty license text with no type or instance, so the null check in the main
        /// constructor always passes here.
        /// </summary>
        public StringLicense() : this(string.Empty, null, null)
        {

        }

        internal StringLicense(string licenseText) : this(licenseText, null, null)
        {

        }

        internal StringLicense(string licenseText, Type type, object instance)
        {
            // A null license text is rejected here, so LicenseKey cannot start out as null.
            if (licenseText == null)
            {
                throw new ArgumentNullException("licenseText");
            }

            this._licenseKey = licenseText;
            this._type = type;
            this._instance = instance;
            this._restrictions = new RestrictionCollection();

            this._assemblies = new List<string>();
            this._components = new List<string>();
            this._fields = new List<Field>();
            this._features = new List<Feature>();
        }

        /// <summary>
		/// Destructor
		/// </summary>
		~StringLicense()
        {
            // Runs the same clearing as Dispose, because Dispose(bool) ignores its flag.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Once the references are cleared, the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only nulls the three references; afterwards LicenseKey returns null, while dates,
        /// collections and restrictions stay as they were.
        /// </summary>
        private void Dispose(bool disposing)
        {
            this._licenseKey = null;
            this._instance = null;
            this._type = null;
        }
    }
}
