using System.Linq;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a factory for creating objects needed when
  /// deserializing licensing from a serialized state.
  /// </summary>
  public interface ILicenseFactory : ISignatureProviderFactory, IRestrictionFactory {
    
    /// <summary>
    /// Creates the feature object for a name read from a serialized license.
    /// </summary>
    Feature CreateFeature(string name);
    Field CreateField(string name);

  }
}
