using System;
using System.ComponentModel;
using Torsavex.Licensing;

/// <summary>
/// Provides a mechanism for adding license retrieval features to the standard <see cref="LicenseContext"/>
/// </summary>
/// <seealso cref="Torsavex.Licensing.ILicenseContext" />
/// <seealso cref="Torsavex.Licensing.ILicenseServiceProvider" />
internal sealed class LicenseContextAdapter : ILicenseContext, ILicenseServiceProvider
{
    private ILicenseContext _fallbackContext;
    private readonly LicenseContext _baseContext;
    private ContextSettings _settings;

    ///<summary>
    ///Initializes a new instance of the <see cref="LicenseContextAdapter"/> class.
    ///</summary>
    ///<param name="context">The base license context to wrap.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="context"/> is null.</exception>
    public LicenseContextAdapter(LicenseContext context)
    {
        if (context == null)
            throw new ArgumentNullException(nameof(context));

        _baseContext = context;
        _settings = new ContextSettings();
    }

    public string ContextName => _baseContext.UsageMode == LicenseUsageMode.Designtime ? "Torsavex IDE" : "Runtime Torsavex context";

    public ILicenseContext FallbackContext
    {
        get => _fallbackContext;
        set => _fallbackContext = value;
    }

    public ContextSettings Settings
    {
        get => _fallbackContext != null ? _fallbackContext.Settings : _settings;
        set => _settings = value;
    }

    public object GetService(Type serviceType)
    {
        object serv = _baseContext.GetService(serviceType);

        if (serv != null)
            return serv;

        var fc = FallbackContext;

        return fc != null ? fc.GetService(serviceType) : null;
    }

    public string LoadLicenseKey(Type type)
        => _baseContext.GetSavedLicenseKey(type, null);

    public void SaveLicenseKey(Type type, string key)
        => _baseContext.SetSavedLicenseKey(type, key);
}
