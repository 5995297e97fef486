using System;
using System.Collections.Generic;
using Torsavex.Licensing;

/// <summary>
/// Handles <see cref="LicenseRestrictionProviderAttribute"/>
/// </summary>
internal sealed class RestrictionProviderCache
{
    private static Dictionary<Type, object> licenseRestrictionProviderInstances;
    private static Dictionary<Type, LicenseRestrictionProvider> licenseRestrictionProviderInstances2;

    /// <summary>
    /// Get the <see cref="LicenseRestrictionProvider"/> instance for the given <see cref="Type"/>
    /// If the instance is not found, a null value is returned
    /// </summary>
    /// <param name="type"><see cref="Type"/> of <see cref="LicenseRestrictionProvider"/></param>
    /// <returns><see cref="LicenseRestrictionProvider"/> instance or null if not found</returns>
    private static LicenseRestrictionProvider GetRestrictionProviderInstance(Type type)
    {
        if (licenseRestrictionProviderInstances != null
            && licenseRestrictionProviderInstances.TryGetValue(type, out object instance))
            return (LicenseRestrictionProvider)instance;

        return null;
    }

    private static bool CheckRestrictionProviderInstance(Type type)
    {
        return licenseRestrictionProviderInstances?.ContainsKey(type) == true;
    }

    private static LicenseRestrictionProvider GetRestrictionProviderInstance2(Type type)
    {
        if (licenseRestrictionProviderInstances2 != null
            && licenseRestrictionProviderInstances2.TryGetValue(type, out LicenseRestrictionProvider instance))
            return instance;

        return null;
    }

    /// <summary>
    /// Add <see cref="LicenseRestrictionProvider"/> instance
    /// </summary>
    /// <param name="type"><see cref="Type"/> instance</param>
    /// <param name="licenseRestrictionProvider"><see cref="LicenseRestrictionProvider"/> instance</param>
    private static void AddRestrictionProviderInstance(Type type, LicenseRestrictionProvider licenseRestrictionProvider)
    {
        if (licenseRestrictionProviderInstances == null)
            licenseRestrictionProviderInstances = new Dictionary<Type, object>();

        licenseRestrictionProviderInstances[type] = licenseRestrictionProvider;

        if (licenseRestrictionProvider != null)
        {
            if (licenseRestrictionProviderInstances2 == null)
                licenseRestrictionProviderInstances2 = new Dictionary<Type, LicenseRestrictionProvider>();

            licenseRestrictionProviderInstances2[licenseRestrictionProvider.GetType()] = licenseRestrictionProvider;
        }
    }

    /// <summary>
    /// Obtiene una instancia de <see cref="Restriction"/> que corresponda a la restricción 
    /// y condiciones que ésta implementa
    /// </summary>
    /// <param name="name">Nombre de la restricción</param>
    /// <param name="context">Contexto de licencia</param>
    /// <param name="type">Tipo marcado con <see cref="LicenseRestrictionProviderAttribute"/></param>
    /// <param name="extraData">Dato de contexto de la licencia</param>
    /// <returns><see cref="Restriction"/> que implementa la restricción indicada</returns>
    public static Restriction GetRestriction(string name, ILicenseContext context, Type type, object extraData)
    {
        LicenseRestrictionProvider licenseRestrictionProvider = GetRestrictionProviderInstance(type);

        if (licenseRestrictionProvider == null)
        {
            bool checkInstance = CheckRestrictionProviderInstance(type);

            if (!checkInstance)
            {
                LicenseRestrictionProviderAttribute licenseRestrictionProviderAttribute =
                    (LicenseRestrictionProviderAttribute)Utilities.GetCustomAttributeOf(type, typeof(LicenseRestrictionProviderAttribute), false);

                if (licenseRestrictionProviderAttribute != null)
                {
                    licenseRestrictionProvider = GetRestrictionProviderInstance2(type);

                    if (licenseRestrictionProvider == null)
                        licenseRestrictionProvider = (LicenseRestrictionProvider)Utilities.CreateInstance(type);
                }
                AddRestrictionProviderInstance(type, licenseRestrictionProvider);
            }
        }

        Restriction res = null;

        if (licenseRestrictionProvider != null)
            res = licenseRestrictionProvider.GetLicenseRestriction(name, type, extraData);

        return res;
    }
}
