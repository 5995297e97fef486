/*
 * Turns the terms set through its properties into a signed license string, and checks such strings
 * with the same keys. GenerateSerial builds a StringLicense and attaches a trial, domain or
 * hardware restriction only when the matching value is present. It then signs the license with an
 * ECDsa signature made from PublicKey and PrivateKey and formats the result. IsValid parses a
 * serial with those same two keys. Both methods read the keys, so they are set first, either
 * directly or through CreateKeyPair.
 */
using System;

namespace Torsavex.Licensing
{
    public sealed class SerialBuilder
    {
        private string _privateKey;
        private string _publicKey;
        private int _licenseId;
        private DateTime? _expireDate;
        private int? _expireDays;
        private int? _runInstances;
        private string _domainName;
        private string _hardwareKey;
        private string _licenseInfo;

        /// <summary>
        /// Picks the format argument GenerateSerial passes to ToString: Signed maps to an empty
        /// string, and any other value maps to "S".
        /// </summary>
        private StringFormat _serialFormat;
        public StringFormat SerialFormat
        {
            get
            {
                return _serialFormat;
            }
            set
            {
                _serialFormat = value;
            }
        }

        public string PrivateKey
        {
            get
            {
                return this._privateKey;
            }
            set
            {
                this._privateKey = value;
            }
        }

        public string PublicKey
        {
            get
            {
                return this._publicKey;
            }
            set
            {
                this._publicKey = value;
            }
        }

        public int LicenseId
        {
            get
            {
                return this._licenseId;
            }
            set
            {
                this._licenseId = value;
            }
        }

        public string LicenseInfo { get => _licenseInfo; set => _licenseInfo = value; }

        /// <summary>
        /// Stores only the date part, so 14:30 on a given day is kept as midnight of that day;
        /// assigning null clears the expiry.
        /// </summary>
        public DateTime? ExpireDate
        {
            get
            {
                return this._expireDate;
            }
            set
            {
                if (value.HasValue)
                {
                    this._expireDate = value.Value.Date;
                }
                else
                {
                    this._expireDate = null;
                }
            }
        }

        /// <summary>
        /// ExpireDays and RunInstances both go into one shared trial restriction rather than two
        /// separate ones.
        /// </summary>
        public int? ExpireDays
        {
            get
            {
                return this._expireDays;
            }
            set
            {
                this._expireDays = value;
            }
        }

        public int? RunInstances
        {
            get
            {
                return this._runInstances;
            }
            set
            {
                this._runInstances = value;
            }
        }

        public string DomainName
        {
            get
            {
                return this._domainName;
            }
            set
            {
                this._domainName = value;
            }
        }

        public string HardwareKey
        {
            get
            {
                return this._hardwareKey;
            }
            set
            {
                this._hardwareKey = value;
            }
        }

        public SerialBuilder()
        {
        }

        /// <summary>
        /// When tokenLength is zero or below (the default is -1), the formatted license text is
        /// returned unchanged; a positive length passes it through KeyHelpers.ToReadableKey.
        /// </summary>
        public string GenerateSerial(int tokenLength = -1)
        {
            // The builder signs with the current key pair, so a key change between calls gives
            // serials under a different signature.
            var license = new StringLicenseBuilder(ECDsaSignature.FromKeys(PublicKey, PrivateKey));

            // The license Id is LicenseId written as decimal text, and its Type comes from
            // LicenseInfo.
            var s = new StringLicense() { Id = this.LicenseId.ToString(), Type = this.LicenseInfo };
            if (this.ExpireDate.HasValue)
            {
                s.ExpireDate = this.ExpireDate.Value;

            }

            var trial = new TrialRestriction();
            if (this.ExpireDays.HasValue)
            {
                trial.ExpireDays = ExpireDays.Value;
            }
            if (this.RunInstances.HasValue)
            {
                trial.RunInstances = this.RunInstances.Value;
            }
            // The trial restriction is attached only if at least one of its two values was set, so
            // a license with neither value has no trial entry.
            if (trial.ExpireDays != null || trial.RunInstances != null)
            {
                s.Restrictions.Add(trial);
            }

            // A null or empty DomainName or HardwareKey adds no restriction of that kind.
            if (!string.IsNullOrEmpty(this.DomainName))
            {
                var domain = new DomainRestriction();
                domain.Domain = this.DomainName;
                s.Restrictions.Add(domain);
            }
            if (!string.IsNullOrEmpty(this.HardwareKey))
            {
                var hardware = new HardwareRestriction();
                hardware.HardwareKey = this.HardwareKey;
                s.Restrictions.Add(hardware);
            }
            license.AddOrUpdate(s);
            // Sign is called only after the license, with all its restrictions, has been added to
            // the builder.
            license.Sign();

            string lic = license.ToString(this.SerialFormat == StringFormat.Signed ? "" : "S");

            if (tokenLength > 0)
            {
                lic = KeyHelpers.ToReadableKey(lic, tokenLength);
            }

            return lic;
        }

        /// <summary>
        /// Throws ArgumentNullException for null; unlike SerialManager.IsValid, nothing here
        /// catches exceptions thrown by Parse or Validate.
        /// </summary>
        public bool IsValid(string serial)
        {
            if (serial == null)
            {
                throw new ArgumentNullException("serial");
            }

            var b = new StringLicenseBuilder(ECDsaSignature.FromKeys(PublicKey, PrivateKey));
            b.Parse(serial);

            return b.Validate();
        }

        /// <summary>
        /// Replaces any keys set before with a new pair of the given size, 112-bit by default.
        /// </summary>
        public void CreateKeyPair(ECDsaKeySize keySize = ECDsaKeySize.KeySize112bit)
        {
            var signature = new ECDsaSignature(keySize);

            signature.CreateKeyPair();

            this.PrivateKey = signature.PrivateKey;
            this.PublicKey = signature.PublicKey;
        }
    }
}
