using System;
using Torsavex.Licensing;
using LVR = Torsavex.Licensing.LicenseValidationResult;

/// <summary>
/// Handle General validation result.
/// </summary>
sealed class LicenseFailure
{
    internal const int LicenseError = 0;
    internal const int OK = 1;
    internal const int AssemblyNotLicensed = 2;
    internal const int AssemblyNotSigned = 3;
    internal const int BadLicenseFormat = 4;
    internal const int BadRestrictionFormat = 5;
    internal const int ComponentNotLicensed = 6;
    internal const int InvalidRestriction = 7;
    internal const int InvalidSignature = 8;
    internal const int LicenseExpired = 9;
    internal const int NoPublicKey = 10;
    internal const int RestrictionExpired = 11;
    internal const int NoSignature = 12;
    internal const int TimeRollback = 13;

    int result;

    public string LicenseText { get; set; }
    public string RestrictionId { set; private get; }
    public string RestrictionName { get; set; }
    public Exception Cause { get; set; }

    /// <summary>
    /// Create a restriction validation result object.
    /// </summary>
    /// <param name="restriction">
    /// Restriction to validate.
    /// </param>
    /// <param name="result">
    /// Validation result.
    /// </param>
    /// <returns>
    /// General validation result object.
    /// </returns>
    public static LicenseFailure FromValidation(
        Restriction restriction, ValidationResult result)
    {
        if (result == default(ValidationResult))
            return LicenseFailureCatalog.Valid;

        switch (result)
        {
            case ValidationResult.BadFormat:    
                {
                    return new LicenseFailure(BadRestrictionFormat) 
                    { 
                        RestrictionId = restriction.Id, 
                        RestrictionName = restriction.Name 
                    };
                }                    		
            case ValidationResult.Expired:      
                {
                    return new LicenseFailure(RestrictionExpired) 
                    { 
                        RestrictionId = restriction.Id, 
                        RestrictionName = restriction.Name 
                    };
                }                    		
            case ValidationResult.Invalid:     
                {
                    return new LicenseFailure(InvalidRestriction) 
                    { 
                        RestrictionId = restriction.Id, 
                        RestrictionName = restriction.Name 
                    };
                }	
        }
        throw new ArgumentException();
    }   

    /// <summary>
    /// Create an exception validation result object.
    /// </summary>
    /// <param name="error">
    /// Exception.
    /// </param>
    /// <returns>
    /// General validation result object.
    /// </returns>
    public static LicenseFailure FromException(Exception error)
    {
        return new LicenseFailure(LicenseError)
        {
            Cause = error
        };
    }

    /// <summary>
    /// Create a validation result object.
    /// </summary>
    /// <param name="result">
    /// Validation result.
    /// </param>
    public LicenseFailure(int result)
    {
        this.result = result;
    }

    /// <summary>
    /// Convert this result object into a <see cref="LicenseValidationResult"/>
    /// object.
    /// </summary>
    /// <returns>
    /// A license validation result object.
    /// </returns>
    public LVR ToValidationResult()
    {
        string s = LicenseText;
        if (s == null)
            s = String.Empty;
        return new LVR(s, 
            CreateException())
        {
            Restriction = RestrictionName
        };
    }

    /// <summary>
    /// Determines whether this result represents a successful validation.
    /// </summary>
    /// <returns>
    /// True if the value is <c>OK</c>.
    /// </returns>
    internal bool IsValid()
    {
        return this.result == OK;
    }
    
    /// <summary>
    /// Convert this result into a <see cref="TorsavexLicenseException"/>
    /// object.
    /// </summary>
    /// <param name="innerException">
    /// Optional inner exception.
    /// </param>
    /// <returns>
    /// An exception object.
    /// </returns>
    public Exception CreateException(Exception innerException = null)
    {            
        if (innerException != null)
            return new TorsavexLicenseException(ValidationResultToStatus(), innerException);
        if (Cause != null)
            return new TorsavexLicenseException(ValidationResultToStatus(), Cause);
        return new TorsavexLicenseException(ValidationResultToStatus(), innerException);
    }

    /// <summary>
    /// Convert the validation result to a status value.
    /// </summary>
    /// <returns>
    /// License status corresponding to the validation result code.
    /// </returns>
    private LicenseStatus ValidationResultToStatus()
    {
        switch (this.result)
        {
            case AssemblyNotLicensed:       
                return LicenseStatus.AssemblyNotLicensed;
            case AssemblyNotSigned:
                return LicenseStatus.AssemblyNotSigned;
            case BadLicenseFormat:
                return LicenseStatus.BadLicenseFormat;
            case BadRestrictionFormat:
                return LicenseStatus.BadRestrictionFormat;
            case ComponentNotLicensed:
                return LicenseStatus.ComponentNotLicensed;
            case InvalidRestriction:
                return LicenseStatus.InvalidRestriction;
            case InvalidSignature:
                return LicenseStatus.InvalidSignature;
            case LicenseExpired:
                return LicenseStatus.LicenseExpired;
            case NoSignature:
                return LicenseStatus.NoSignature;
            case NoPublicKey:
                return LicenseStatus.NoPublicKey;
            case RestrictionExpired:
                return LicenseStatus.RestrictionExpired;
            case TimeRollback:
                return LicenseStatus.TimeRollback;
        }
        return LicenseStatus.InternalError;
    }
}
