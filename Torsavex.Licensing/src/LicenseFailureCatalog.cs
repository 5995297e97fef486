/// <summary>
/// Validation result for the license and restrictions.
/// </summary>
sealed class LicenseFailureCatalog
{
    #region Shared result objects

    /// <summary>
    /// Validation result indicating a successful validation.
    /// </summary>
    public static LicenseFailure Valid;

    /// <summary>
    /// Validation result indicating that the assembly is not licensed.
    /// </summary>
    public static LicenseFailure AssemblyNotLicensed;

    /// <summary>
    /// Validation result indicating that the assembly is not signed.
    /// </summary>
    public static LicenseFailure AssemblyNotSigned;

    /// <summary>
    /// Validation result indicating that the license format is
    /// invalid.
    /// </summary>
    public static LicenseFailure BadLicenseFormat;

    /// <summary>
    /// Validation result indicating that the component is not licensed.
    /// </summary>
    public static LicenseFailure ComponentNotLicensed;

    /// <summary>
    /// Validation result indicating that the license signature is invalid.
    /// </summary>
    public static LicenseFailure InvalidSignature;

    /// <summary>
    /// Validation result indicating that the license has expired.
    /// </summary>
    public static LicenseFailure LicenseExpired;

    /// <summary>
    /// Validation result indicating that no public key is available.
    /// </summary>
    public static LicenseFailure NoPublicKey;

    /// <summary>
    /// Validation result indicating that the license has no signature.
    /// </summary>
    public static LicenseFailure NoSignature;

    /// <summary>
    /// Validation result indicating that the system clock was rolled back.
    /// </summary>
    public static LicenseFailure TimeRollback;

    #endregion

    /// <summary>
    /// Throw license exception if the object represents an error.
    /// </summary>
    /// <param name="result">
    /// Result object to test.
    /// </param>
    public static void ThrowIfInvalid(LicenseFailure result)
    {
        if (!result.IsValid())
            throw result.CreateException();
    }

    static LicenseFailureCatalog()
    {
        Valid = new LicenseFailure(LicenseFailure.OK);
        AssemblyNotLicensed = new LicenseFailure(LicenseFailure.AssemblyNotLicensed);
        AssemblyNotSigned = new LicenseFailure(LicenseFailure.AssemblyNotSigned);
        BadLicenseFormat = new LicenseFailure(LicenseFailure.BadLicenseFormat);
        ComponentNotLicensed = new LicenseFailure(LicenseFailure.ComponentNotLicensed);
        InvalidSignature = new LicenseFailure(LicenseFailure.InvalidSignature);
        LicenseExpired = new LicenseFailure(LicenseFailure.LicenseExpired);
        NoPublicKey = new LicenseFailure(LicenseFailure.NoPublicKey);
        NoSignature = new LicenseFailure(LicenseFailure.NoSignature);
        TimeRollback = new LicenseFailure(LicenseFailure.TimeRollback);
    }
}
