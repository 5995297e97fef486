namespace Torsavex.Licensing
{
  public class NetworkReportOptions
  {
    private bool collectAdapterInformation;

    private bool collectDomainInformation;

    public NetworkReportOptions()
    {
      this.CollecAdapterInformation = true;
      this.CollecDomainInformation = true;
    }

    public bool CollecAdapterInformation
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

    public bool CollecDomainInformation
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
