using System;
using System.Linq;
using Torsavex.Licensing;

/// <summary>
/// Validates a license given as a string, using the license cache
/// when one is available.
/// </summary>
sealed class StringLicenseValidator : LicenseChecks
{
    /// <summary>
    /// Validate a license using the configured license factory.
    /// 
    /// The license cache is accessed, when available, to implement
    /// caching feature.
    /// </summary>
    /// <param name="str">
    /// Serialized license.
    /// </param>
    /// <param name="context">
    /// License context.
    /// </param>
    /// <param name="type">
    /// Licensed component type or null for license general validation.
    /// </param>
    /// <param name="value">
    /// Object instance of the licensed component or null for license 
    /// general validation.
    /// </param>
    /// <returns>
    /// A license object.
    /// </returns>
    public override ILicense Validate(string str, 
        ILicenseContext context, Type type, 
        object value)
    {
        var manager = new StringLicenseManager();
        var cache = (ILicenseCache)LicenseServices.Current.GetService(
            typeof(ILicenseCache));
        manager.CurrentContext = context;
        if (cache != null)
            return ValidateCached(manager, cache, str, type, value);
        manager.LicenseFactory = base.clbisbosryscesvsbrwhdsporwvucx;
        return manager.Validate(str, type, value);
    }

    ILicense ValidateCached(StringLicenseManager rvm, 
        ILicenseCache cache, 
        string str,
        Type type, object value)
    {
        // Get license key
        string key = cache.Find(str);
        // Try to get license from cache            
        rvm.LicenseFactory = new CachedLicenseFactory(
            base.clbisbosryscesvsbrwhdsporwvucx, key);
        try
        {
            var license = rvm.Validate(str, type, value);
            if (license != null)
            {
                cache.Store(key, license);
            }
            return license;
        }
        catch(Exception ex)
        {
            cache.LogError(key, ex);
            throw;
        }
    }
}
