using System;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a licensing context, allowing the LicenseProvider 
  /// to load a license keys based on a type (eg: ASP.NET, etc).
  /// </summary>
  public interface ILicenseContext : ILicenseServiceProvider {
    
    /// <summary>
    /// Name of this context, used to tell contexts apart.
    /// </summary>
    string ContextName { get; }

    /// <summary>
    /// Loads the stored license key for the given type from this context's own storage.
    /// </summary>
    string LoadLicenseKey(Type type);
    void SaveLicenseKey(Type type, string key);

    /// <summary>
    /// Context to consult next when this one cannot supply a key; chains may form through this
    /// property.
    /// </summary>
    ILicenseContext FallbackContext { get; set; }

    ContextSettings Settings { get; set; }
  }
}
