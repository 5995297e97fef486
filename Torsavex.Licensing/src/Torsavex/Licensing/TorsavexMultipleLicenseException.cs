/*
 * Reports several license validation failures at once, with status MultipleLicenseValidationErrors
 * and the individual results kept on the exception.
 */
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
  public class TorsavexMultipleLicenseException : TorsavexLicenseException
  {
    private IEnumerable<LicenseValidationResult> validationResults;

    public IEnumerable<LicenseValidationResult> ValidationResults
    {
      get { return validationResults; }
    }

    public TorsavexMultipleLicenseException(IEnumerable<LicenseValidationResult> results)
      : base(LicenseStatus.MultipleLicenseValidationErrors)
    {
      // The base constructor has already built the status message by the time a null results
      // argument is rejected. The sequence is stored as given, without being enumerated.
      if (results == null)
      {
        throw new ArgumentNullException(nameof(results));
      }
      validationResults = results;
    }
  }
}
