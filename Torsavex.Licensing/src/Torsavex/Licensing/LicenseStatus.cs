/*
 * Outcomes of a license check. Default numbering makes InternalError zero, so it is the default
 * value, and Valid is the last value.
 */
namespace Torsavex.Licensing
{
    public enum LicenseStatus
    {
        InternalError,
        TimeRollback,
        LicenseExpired,
        BadLicenseFormat,
        AssemblyNotSigned,
        AssemblyNotLicensed,
        ComponentNotLicensed,
        NoSignature,
        NoPublicKey,
        InvalidSignature,
        BadRestrictionFormat,
        InvalidRestriction,
        RestrictionExpired,
        MultipleLicenseValidationErrors,
        Valid
    }
}
