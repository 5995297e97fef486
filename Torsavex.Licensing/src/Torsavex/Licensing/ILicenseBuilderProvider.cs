namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a provider of license builders.
  /// </summary>
  public interface ILicenseBuilderProvider {
    /// <summary>
    /// Returns the builder that loads, edits, signs and validates a license repository.
    /// </summary>
    ILicenseBuilder GetLicenseBuilder();
  }
}
