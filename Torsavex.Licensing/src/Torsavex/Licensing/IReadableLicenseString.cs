namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a base64 license string parser for license generating utility
  /// </summary>
  public interface IReadableLicenseString {
    /// <summary>
    /// Method for retrieving letters in proper format
    /// </summary>
    /// <param name="format">a format string of letters</param>
    /// <returns>compiled license string</returns>
    string ToReadableString(string format);
    /// <summary>
    /// Method for parsing license
    /// </summary>
    /// <param name="license">license string</param>
    void Parse(string license);
  }
}
