/*
 * Holds the switches and name lists that decide which environment details go into a report.
 * ExceptionReport passes an instance from ExceptionReportOptions.Environment to
 * EnvironmentReporter, which reads it during Refresh. The instance is plain mutable state with no
 * validation, so changes made before Build take effect in that build.
 */
using System.Collections.Generic;

namespace Torsavex.Licensing
{
  public class EnvironmentReportOptions
  {
    private bool collectApplicationInformation;

    private bool collectUserInformation;

    private bool collectEnvironmentVariables;

    private List<string> environmentVariables;

    private bool collectVirtualMachineInformation;

    private bool collectLoadedAssemblies;

    private bool collectLoadedModules;

    private List<string> assemblyNames;

    private bool collectProcessInformation;

    private List<string> processNames;

    /// <summary>
    /// By default, application, virtual machine and user information are on, while loaded
    /// assemblies, loaded modules, environment variables and process information are off. Each of
    /// the three lists starts empty rather than null, so a reader can enumerate them without a null
    /// check unless a caller assigns null.
    /// </summary>
    public EnvironmentReportOptions()
    {
      this.CollectApplicationInformation = true;
      this.CollectVirtualMachineInformation = true;
      this.CollectLoadedAssemblies = false;
      this.AssemblyNames = new List<string>();
      this.CollectLoadedModules = false;
      this.CollectEnvironmentVariables = false;
      this.EnvironmentVariables = new List<string>();
      this.CollectProcessInformation = false;
      this.ProcessNames = new List<string>();
      this.CollectUserInformation = true;
    }

    public bool CollectApplicationInformation
    {
      get
      {
        return this.collectApplicationInformation;
      }
      set
      {
        this.collectApplicationInformation = value;
      }
    }

    public bool CollectUserInformation
    {
      get
      {
        return this.collectUserInformation;
      }
      set
      {
        this.collectUserInformation = value;
      }
    }

    public bool CollectEnvironmentVariables
    {
      get
      {
        return this.collectEnvironmentVariables;
      }
      set
      {
        this.collectEnvironmentVariables = value;
      }
    }

    /// <summary>
    /// The setter stores the caller's list reference, so later changes to that list are seen here,
    /// and null is accepted.
    /// </summary>
    public List<string> EnvironmentVariables
    {
      get
      {
        return this.environmentVariables;
      }
      set
      {
        this.environmentVariables = value;
      }
    }

    public bool CollectVirtualMachineInformation
    {
      get
      {
        return this.collectVirtualMachineInformation;
      }
      set
      {
        this.collectVirtualMachineInformation = value;
      }
    }

    public bool CollectLoadedAssemblies
    {
      get
      {
        return this.collectLoadedAssemblies;
      }
      set
      {
        this.collectLoadedAssemblies = value;
      }
    }

    public bool CollectLoadedModules
    {
      get
      {
        return this.collectLoadedModules;
      }
      set
      {
        this.collectLoadedModules = value;
      }
    }

    /// <summary>
    /// Like the other list setters, this one keeps the given reference and accepts null.
    /// </summary>
    public List<string> AssemblyNames
    {
      get
      {
        return this.assemblyNames;
      }
      set
      {
        this.assemblyNames = value;
      }
    }

    public bool CollectProcessInformation
    {
      get
      {
        return this.collectProcessInformation;
      }
      set
      {
        this.collectProcessInformation = value;
      }
    }

    /// <summary>
    /// This list is stored separately from CollectProcessInformation, and neither property changes
    /// the other when set.
    /// </summary>
    public List<string> ProcessNames
    {
      get
      {
        return this.processNames;
      }
      set
      {
        this.processNames = value;
      }
    }
  }
}
