/*
 * Decides whether a type is licensed by finding an ILicenseProvider for it and asking that
 * provider for a license in the current LicenseServices context. A provider comes from
 * RegisterLicenseProvider or, on first use, from the type's LicenseProviderAttribute, and the
 * result is cached per type even when it is null. Provider objects are also cached by their own
 * class, so types naming the same provider reuse one instance, and all cache access goes through
 * syncRoot. When no instance is passed, each type from the given one down to the last type before
 * object must pass, and the first failure ends the walk with false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Torsavex.Licensing
{
  public sealed class TorsavexLicenseManager
  {
    private static object syncRoot = new object();
    /// <summary>
    /// CacheProvider creates both caches lazily under syncRoot, and every read takes the same lock.
    /// </summary>
    private static volatile Dictionary<Type, object> providerInstances;
    /// <summary>
    /// Maps a licensed type to its provider. A null value means the lookup already ran and found no
    /// provider, and IsProviderCached still reports such a type as cached.
    /// </summary>
    private static volatile Dictionary<Type, ILicenseProvider> providers;

    /// <summary>
    /// Overrides any LicenseProviderAttribute on the type, because a cached entry stops the
    /// attribute lookup. Registering null marks the type as having no provider at its own level.
    /// </summary>
    public static void RegisterLicenseProvider(Type type, ILicenseProvider provider)
    {
      CacheProvider(type, provider);
    }

    /// <summary>
    /// throwOnError is true, so an exception from the provider propagates unchanged and only a null
    /// license becomes a TorsavexLicenseException. The license is disposed before returning.
    /// </summary>
    public static void Validate(Type type)
    {
      ILicense license;
      if (!TryGetLicense(type, null, true, out license))
        throw new TorsavexLicenseException(type);
      var disposable = license as IDisposable;
      if (disposable != null)
      {
        disposable.Dispose();
      }
    }

    /// <summary>
    /// The caller owns the returned license. It can be null when the type has no provider, or when
    /// instance is null and the base-type walk clears it.
    /// </summary>
    public static ILicense Validate(Type type, object instance)
    {
      ILicense license;
      if (!TryGetLicense(type, instance, true, out license))
        throw new TorsavexLicenseException(type, instance);
      return license;
    }

    /// <summary>
    /// Provider exceptions are swallowed and reported as false, and the license is disposed before
    /// the result is returned.
    /// </summary>
    public static bool IsLicensed(Type type)
    {
      ILicense license;
      var isLicensed = TryGetLicense(type, null, false, out license);
      var disposable = license as IDisposable;
      if (disposable != null)
      {
        disposable.Dispose();
      }
      return isLicensed;
    }

    /// <summary>
    /// Performs the same check as IsLicensed(Type).
    /// </summary>
    public static bool IsValid(Type type)
    {
      ILicense license;
      var isLicensed = TryGetLicense(type, null, false, out license);
      var disposable = license as IDisposable;
      if (disposable != null)
      {
        disposable.Dispose();
      }
      return isLicensed;
    }

    /// <summary>
    /// Provider exceptions become false, and disposing the returned license is left to the caller.
    /// </summary>
    public static bool IsValid(Type type, object instance, out ILicense license)
    {
      return TryGetLicense(type, instance, false, out license);
    }

    public static ILicenseContext CurrentContext
    {
      get { return LicenseServices.Current.LicenseContext; }
    }

    private static bool TryGetLicense(Type type, object instance, bool throwOnError, out ILicense license)
    {
      return TryGetLicense(CurrentContext, type, instance, throwOnError, out license);
    }

    private static bool TryGetLicense(ILicenseContext context, Type type, object instance, bool throwOnError, out ILicense license)
    {
      Type licenseTarget = null;
      license = null;
      ILicenseProvider licenseProvider = GetProvider(type);
      if (licenseProvider == null)
      {
        // Only an uncached type reaches the attribute lookup, so a type cached with null skips it
        // on every later call.
        if (!IsProviderCached(type))
        {
          var licenseProviderAttribute = (LicenseProviderAttribute)Utilities.GetCustomAttributeOf(type, typeof(LicenseProviderAttribute), false);
          if (licenseProviderAttribute != null)
          {
            licenseTarget = licenseProviderAttribute.LicenseProvider;
            // Reuses a provider instance already cached under this provider class before creating
            // a new one through Utilities.CreateInstance.
            licenseProvider = GetProviderInstance(licenseTarget);
            if (licenseProvider == null)
            {
              licenseProvider = (ILicenseProvider)Utilities.CreateInstance(licenseTarget);
            }
          }
          // Caches the outcome even when it is null, so types without the attribute are not
          // inspected again.
          CacheProvider(type, licenseProvider);
        }
      }
      if (licenseProvider != null)
      {
        try
        {
          license = licenseProvider.GetLicense(context, type, instance);
        }
        catch (Exception)
        {
          // With throwOnError false the exception is dropped and license stays null, which makes
          // the check below return false.
          if (throwOnError)
            throw;
        }
        if (license == null)
        {
          return false;
        }
      }
      // A type with no provider counts as licensed at its own level.
      var isLicensed = true;
      // With an instance, base types are not checked and this level's license is handed back to
      // the caller.
      if (instance != null)
        return isLicensed;
      // Example: for C deriving from B, which derives from object, with no instance, C's license
      // is checked and disposed, then B is checked the same way. B's result is returned with
      // license set to null.
      licenseTarget = type.BaseType;
      if (licenseTarget == typeof(object) || licenseTarget == null)
      {
        return isLicensed;
      }
      // This level's license is released before recursing, because the out parameter is reused for
      // the base type's license.
      if (license is IDisposable)
      {
        ((IDisposable)license).Dispose();
      }
      isLicensed = TryGetLicense(context, licenseTarget, null, throwOnError, out license);
      if (license is IDisposable)
      {
        ((IDisposable)license).Dispose();
      }
      license = null;
      return isLicensed;
    }

    private static ILicenseProvider GetProviderInstance(Type providerType)
    {
      lock (syncRoot)
        if (providerInstances != null && providerInstances.TryGetValue(providerType, out var obj))
          return (ILicenseProvider)obj;
      return null;
    }

    /// <summary>
    /// Keys providerInstances by the provider's runtime class, which matches the type a
    /// LicenseProviderAttribute names when the instance was created from that attribute.
    /// </summary>
    private static void CacheProvider(Type type, ILicenseProvider provider)
    {
      lock (syncRoot)
      {
        if (providers == null)
          providers = new Dictionary<Type, ILicenseProvider>();
        providers[type] = provider;
        if (provider == null)
          return;
        if (providerInstances == null)
          providerInstances = new Dictionary<Type, object>();
        providerInstances[provider.GetType()] = provider;
      }
    }

    private static bool IsProviderCached(Type type)
    {
      lock (syncRoot)
        return providers != null && providers.ContainsKey(type);
    }

    private static ILicenseProvider GetProvider(Type type)
    {
      lock (syncRoot)
        if (providers != null && providers.TryGetValue(type, out var licenseProvider))
          return licenseProvider;
      return null;
    }
  }
}
