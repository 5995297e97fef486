namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing a provider of system environment information.
  /// </summary>
  /// <remarks>
  /// Environment information contains information that is direct related to user's environment.
  /// Environment information is used for usage detection and protection from usage outside the
  /// range of environment.
  /// </remarks>
  public interface IEnvironmentInformation {

    #region Properties


    /// <summary>
    /// Tells whether the process runs inside a virtual environment; VirtualEnvironment names it.
    /// </summary>
    bool IsVirtualEnvironment { get; }
    string VirtualEnvironment { get; }

    /// <summary>
    /// Tells whether the system clock was seen to move backwards, which matters for time-limited
    /// licenses.
    /// </summary>
    bool IsSystemClockRollback { get; }

    /// <summary>
    /// Number of running instances, for checks against an instance limit.
    /// </summary>
    int InstanceCount { get; }

    string ApplicationName { get; }
    string ApplicationVersion { get; }
    string ProcessName { get; }

    bool Is64BitProcess { get; }

    /// <summary>
    /// Describes how the license is used in the given context.
    /// </summary>
    string GetLicenseUsageMode(ILicenseContext context);

    #endregion

  }
}
