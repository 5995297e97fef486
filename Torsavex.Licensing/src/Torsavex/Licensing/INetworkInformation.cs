using System.Collections.Generic;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a provider of network information.
  /// </summary>
  /// <remarks>
  /// Network information contains information that is direct related to user's network environment.
  /// </remarks>
  public interface INetworkInformation {
    /// <summary>
    /// Domains and IP addresses of the current machine, for checks against network restrictions.
    /// </summary>
    IEnumerable<string> NetworkDomains { get; }
    IEnumerable<string> NetworkIPs { get; }
  }
}
