using System.Runtime.Serialization;

namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing serializable state of something that as parent
  /// has serializable type for which is a license instance. This should be
  /// used in a derived class of ISerializable interface.
  /// </summary>
  public interface ILicenseSerializable {
    
    /// <summary>
    /// Method should be used for SerializeState of a derived class of ISerializable interface.
    /// </summary>
    /// <param name="context"></param>
    void Write(object context);

    /// <summary>
    /// Method should be used for SetObjectData of a derived class of ISerializable interface.
    /// </summary>
    /// <param name="context"></param>
    void Read(object context);
  }
}
