using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing builder for licenses based on repository.
  /// </summary>
  /// <remarks>
  /// Repository is a collection of licenses. It could be assembly-kind license,
  /// file-kind license etc.
  /// </remarks>
  public interface ILicenseBuilder {

    /// <summary>
    /// Method should be used for loading license repository definition.
    /// </summary>
    /// <param name="stream">Load licenses definition as binary data loaded from stream.</param>
    void Load(Stream stream);

    /// <summary>
    /// Method should be used for storing license repository definition
    /// </summary>
    /// <param name="stream">Store licenses definition as binary data storeded into stream.</param>
    void Save(Stream stream);

    /// <summary>
    /// Method should be used for adding or updating license to license repository.
    /// </summary>
    /// <param name="license">License instance.</param>
    void AddOrUpdate(ILicense license);

    /// <summary>
    /// Method should used for removing license to license repository.
    /// </summary>
    /// <param name="license">License instance.</param>
    /// <returns>Returns true if license is successfully removed from repository. In case that license does not exists return false is triggered.</returns>
    bool Remove(ILicense license);

    /// <summary>
    /// Method should be used for transforming collection of license into list of licenses.
    /// </summary>
    /// <returns>
    /// Returns list of the licenses.
    /// </returns>
    IEnumerable<ILicense> ToLicenses();

    /// <summary>
    /// Get or set the instance of the signature provider.
    /// </summary>
    ISignatureProvider SignatureProvider { get; set; }

    /// <summary>
    /// Method should be used for signing licenses using private certificate
    /// </summary>
    void Sign();

    /// <summary>
    /// Method should be used for validating license based on given certificate
    /// </summary>
    /// <return>
    /// Returns true if signature of license is valid and license could be used.
    /// </return>
    bool Validate();
  }
}
