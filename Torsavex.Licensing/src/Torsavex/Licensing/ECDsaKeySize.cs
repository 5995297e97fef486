namespace Torsavex.Licensing {

  /// <summary>
  /// Size of an ECDsa key.
  /// </summary>
  public enum ECDsaKeySize {
    /// <summary>
    /// The numeric values are fixed, so stored values keep their meaning; do not reorder the
    /// members.
    /// </summary>
    KeySize112bit = 0,
    KeySize192bit = 1,
    KeySize256bit = 2,
    KeySize384bit = 3,
    KeySize521bit = 4,
  }
}
