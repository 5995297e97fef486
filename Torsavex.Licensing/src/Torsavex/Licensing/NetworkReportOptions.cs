/*
 * Two network switches, both on by default, so callers opt out by clearing them. Each instance is
 * created by default from ExceptionReportOptions.
 */
namespace Torsavex.Licensing
{
  public class NetworkReportOptions
  {
    private bool collectAdapterInformation;

    private bool collectDomainInformation;

    /// <summary>
    /// Both switches start true, so a default report collects adapter and domain details.
    /// </summary>
    public NetworkReportOptions()
    {
      this.CollectAdapterInformation = true;
      this.CollectDomainInformation = true;
    }

    public bool CollectAdapterInformation
    {
      get
      {
        return this.collectAdapterInformation;
      }
      set
      {
        this.collectAdapterInformation = value;
      }
    }

    public bool CollectDomainInformation
    {
      get
      {
        return this.collectDomainInformation;
      }
      set
      {
        this.collectDomainInformation = value;
      }
    }
  }
}
