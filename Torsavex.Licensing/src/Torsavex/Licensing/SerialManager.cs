/*
 * Checks serials against one PublicKey without needing the private key. IsValid and Validate both
 * parse the serial with a LicenseManager and hand its first license to ValidateLicense, which
 * reports problems as a LicenseFailure value instead of throwing. IsValid folds every failure and
 * exception into false. Validate throws when nothing was parsed or the check fails, and otherwise
 * returns the license.
 */
using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// For Validation of Licenses
    /// </summary>
    public sealed class SerialManager
    {
        private string _publicKey;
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

        public SerialManager()
        {
        }

        public bool IsValid(string serial)
        {
            if (serial == null)
            {
                throw new ArgumentNullException("serial");
            }

            // An empty string returns false without any parsing.
            if (serial.Length > 0)
            {
                // Any exception from parsing or checking is swallowed, and the method falls
                // through to false.
                try
                {
                    var license = new LicenseManager(new LicenseFactoryBase());

                    license.Parse(serial);

                    if (license.Licenses.Count > 0)
                    {
                        // Only the first parsed license is checked; any others are ignored.
                        return ValidateLicense(license, license.Licenses[0]).IsValid();
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
            }

            return false;
        }

        /// <summary>
        /// The type and instance arguments are handed on to each restriction's Validate call; parse
        /// errors are not caught here.
        /// </summary>
        public StringLicense Validate(string serial, Type type = null, object instance = null)
        {
            if (serial == null)
            {
                throw new ArgumentNullException("serial");
            }

            var license = new LicenseManager(new LicenseFactoryBase());

            license.Parse(serial);

            if (license.Licenses.Count == 0)
            {
                throw LicenseFailureCatalog.BadLicenseFormat.CreateException(null);
            }
            else
            {
                // This cast requires the first license to be a StringLicense; any other ILicense
                // type throws InvalidCastException.
                var result = (StringLicense)license.Licenses[0];

                LicenseFailureCatalog.ThrowIfInvalid(ValidateLicense(license, result, type, instance));

                return result;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: signature, then expiry, then each restriction; the first
        /// failure is returned at once.
        /// </summary>
        private LicenseFailure ValidateLicense(LicenseManager manager, ILicense license, Type type = null, object instance = null)
        {
            // With a hardware profile, a public key is required and the profile signature must
            // verify, and an exception during verification also counts as a bad signature. Without
            // a profile, a configured public key itself yields InvalidSignature.
            if (manager.UseHardwareProfile)
            {
                if (string.IsNullOrEmpty(this._publicKey))
                {
                    return LicenseFailureCatalog.NoPublicKey;
                }

                var p = new LicenseValidator();
                try
                {
                    if (!p.IsLicenseValid(this._publicKey, manager.This_Profile, manager.Profile_Signature))
                    {
                        return LicenseFailureCatalog.InvalidSignature;
                    }
                }
                catch
                {
                    return LicenseFailureCatalog.InvalidSignature;
                }
            }
            else if (!string.IsNullOrEmpty(this._publicKey))
            {
                return LicenseFailureCatalog.InvalidSignature;
            }

            if (license.ExpireDate != null)
            {
                // Compares calendar dates in UTC, so a license with expiry date D passes all
                // through day D and fails from D+1.
                if (DateTime.UtcNow.Date > license.ExpireDate.Value.ToUniversalTime().Date)
                {
                    return LicenseFailureCatalog.LicenseExpired;
                }
            }

            if (license.Restrictions.Count > 0)
            {

                var context = LicenseServices.Current.LicenseContext;

                foreach (var r in license.Restrictions)
                {
                    // A restriction with no Id takes the license's Id before it is validated.
                    if (string.IsNullOrEmpty(r.Id))
                    {
                        r.Id = license.Id;
                    }
                    var result = r.Validate(context, type, instance);
                    var test = LicenseFailure.FromValidation(r, result);
                    if (!test.IsValid())
                    {
                        return test;
                    }
                }
            }


            return LicenseFailureCatalog.Valid;
        }


    }
}
