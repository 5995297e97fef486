/*
 * Exposes RSA keys both as raw bytes and as an RSA object, with flags for public and private
 * parts.
 */
using System.Security.Cryptography;

namespace Torsavex.Licensing
{
  /// <summary>
  /// RSA access interface.
  /// </summary>
  public interface IRSAKeys {

    #region Properties

    bool HasPublicKey { get; }
    bool HasPrivateKey { get; }
    byte[] KeyPair { get; set; }
    RSA RSA { get; set; }

    #endregion
  }
}
