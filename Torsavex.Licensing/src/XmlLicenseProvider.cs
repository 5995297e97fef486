/// <summary>
/// Validates a license key for a type with an XmlLicenseManager bound to the caller's context. If
/// an ILicenseCache service is registered, validation runs through a cache-aware factory keyed by
/// the cache's lookup, non-null results are stored and failures are logged and rethrown; otherwise
/// the inner factory is used directly.
/// </summary>
internal sealed class XmlLicenseProvider : LicenseChecks
{
    public override Torsavex.Licensing.ILicense GetLicense(string licenseKey, Torsavex.Licensing.ILicenseContext context, System.Type type, object instance)
    {
        Torsavex.Licensing.XmlLicenseManager cachedManager = new Torsavex.Licensing.XmlLicenseManager();
        cachedManager.CurrentContext = context;
        var licenseCache = (ILicenseCache)Torsavex.Licensing.LicenseServices.Current.GetService(typeof(ILicenseCache));
        if (licenseCache != null)
        {
            return this.ValidateWithCache(cachedManager, licenseCache, licenseKey, type, instance);
        }
        cachedManager.LicenseFactory = InnerLicenseFactory;
        return cachedManager.Validate(licenseKey, type, instance);
    }

    private Torsavex.Licensing.ILicense ValidateWithCache(Torsavex.Licensing.XmlLicenseManager manager, ILicenseCache licenseCache, string licenseKey, System.Type type, object instance)
    {
        // This one cache key feeds the factory, Store and LogError, so all three refer to the same
        // cache entry.
        string key = licenseCache.Find(licenseKey);
        manager.LicenseFactory = new CachedLicenseFactory(InnerLicenseFactory, key);
        try
        {
            Torsavex.Licensing.ILicense value = manager.Validate(licenseKey, type, instance);
            // A null result is returned without being cached.
            if (value != null)
            {
                licenseCache.Store(key, value);
            }
            return value;
        }
        catch (System.Exception ex)
        {
            licenseCache.LogError(key, ex);
            throw;
        }
    }
}
