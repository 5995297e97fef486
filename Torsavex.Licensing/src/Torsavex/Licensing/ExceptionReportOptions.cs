/*
 * Groups the settings for one exception report. Its sub-options and key are read by
 * ExceptionReport at construction and during Build. The constructor gives each sub-option a fresh
 * default instance, so the nested objects are never null unless a caller replaces them.
 */
namespace Torsavex.Licensing
{
  public class ExceptionReportOptions
  {
    private EnvironmentReportOptions environment;

    private SystemReportOptions system;

    private NetworkReportOptions network;

    private string encryptionKey;

    private IEncoding encryptionEncoding;

    private bool formatted;

    public ExceptionReportOptions()
    {
      this.Environment = new EnvironmentReportOptions();
      this.System = new SystemReportOptions();
      this.Network = new NetworkReportOptions();
    }

    public EnvironmentReportOptions Environment
    {
      get
      {
        return this.environment;
      }
      set
      {
        this.environment = value;
      }
    }

    public SystemReportOptions System
    {
      get
      {
        return this.system;
      }
      set
      {
        this.system = value;
      }
    }

    public NetworkReportOptions Network
    {
      get
      {
        return this.network;
      }
      set
      {
        this.network = value;
      }
    }

    /// <summary>
    /// A non-empty value makes ExceptionReport transform the payload with a keyed encryptor and set
    /// the header flag. A null or empty value leaves the payload as plain JSON.
    /// </summary>
    public string EncryptionKey
    {
      get
      {
        return this.encryptionKey;
      }
      set
      {
        this.encryptionKey = value;
      }
    }

    public IEncoding EncryptionEncoding
    {
      get
      {
        return this.encryptionEncoding;
      }
      set
      {
        this.encryptionEncoding = value;
      }
    }

    /// <summary>
    /// This sets the indentation of both the header and the inner document. An encrypted payload is
    /// still serialized compact.
    /// </summary>
    public bool Formatted
    {
      get
      {
        return this.formatted;
      }
      set
      {
        this.formatted = value;
      }
    }
  }
}
