namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing factory for creating restrictions.
  /// </summary>
  public interface IRestrictionFactory {
    
    /// <summary>
    /// Creates the restriction for the type name read from a serialized license.
    /// </summary>
    Restriction CreateRestriction(string type);

  }
}
