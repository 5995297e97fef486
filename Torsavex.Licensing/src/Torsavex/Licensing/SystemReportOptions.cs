/*
 * Holds seven independent switches that select which system sections are collected.
 * ExceptionReport hands the instance from ExceptionReportOptions.System to a SystemReportBuilder
 * together with the inner document, and calls Refresh on it. No switch depends on another, and
 * none is validated.
 */
namespace Torsavex.Licensing
{
  public class SystemReportOptions
  {
    private bool collectSystemInformation;

    private bool collectOsInformation;

    private bool collectProcessorInformation;

    private bool collectDiskInformation;

    private bool collectMemoryInformation;

    private bool collectDisplayInformation;

    /// <summary>
    /// This switch is stored separately from the two switches in NetworkReportOptions, and setting
    /// one does not change the others.
    /// </summary>
    private bool collectNetworkInformation;

    /// <summary>
    /// All seven switches start true, so a default report requests every system section and callers
    /// turn off the ones they do not want. For example, clearing only CollectDiskInformation still
    /// leaves the other six sections requested.
    /// </summary>
    public SystemReportOptions()
    {
      this.CollectSystemInformation = true;
      this.CollectOsInformation = true;
      this.CollectProcessorInformation = true;
      this.CollectDiskInformation = true;
      this.CollectMemoryInformation = true;
      this.CollectDisplayInformation = true;
      this.CollectNetworkInformation = true;
    }

    public bool CollectSystemInformation
    {
      get
      {
        return this.collectSystemInformation;
      }
      set
      {
        this.collectSystemInformation = value;
      }
    }

    public bool CollectOsInformation
    {
      get
      {
        return this.collectOsInformation;
      }
      set
      {
        this.collectOsInformation = value;
      }
    }

    public bool CollectProcessorInformation
    {
      get
      {
        return this.collectProcessorInformation;
      }
      set
      {
        this.collectProcessorInformation = value;
      }
    }

    public bool CollectDiskInformation
    {
      get
      {
        return this.collectDiskInformation;
      }
      set
      {
        this.collectDiskInformation = value;
      }
    }

    public bool CollectMemoryInformation
    {
      get
      {
        return this.collectMemoryInformation;
      }
      set
      {
        this.collectMemoryInformation = value;
      }
    }

    public bool CollectDisplayInformation
    {
      get
      {
        return this.collectDisplayInformation;
      }
      set
      {
        this.collectDisplayInformation = value;
      }
    }

    public bool CollectNetworkInformation
    {
      get
      {
        return this.collectNetworkInformation;
      }
      set
      {
        this.collectNetworkInformation = value;
      }
    }
  }
}
