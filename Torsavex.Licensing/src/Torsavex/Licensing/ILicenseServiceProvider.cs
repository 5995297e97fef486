using System;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a licensing factory. This is used upon loading a serialized
  /// state of a license.
  /// </summary>
  public interface ILicenseServiceProvider {

    /// <summary>
    /// Returns a service object for the requested type, in the manner of the standard service
    /// provider pattern.
    /// </summary>
    object GetService(Type serviceType);
  }
}
