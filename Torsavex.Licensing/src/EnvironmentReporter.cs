/*
 * Builds an environment section of a report by filling a new JSON object with user, process,
 * virtual machine, assembly, environment variable and running process details, then adding it to
 * the target. Refresh returns early when no options were given. Otherwise it looks up the
 * environment-information service, runs the collectors in a fixed order, attaches recorded
 * exceptions, and adds the object. Each collector checks its own option flag first. A failure is
 * passed to RecordException rather than stopping the other collectors. Name filters for variables,
 * assemblies and processes come from lists in the options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Torsavex.Licensing;

internal sealed class EnvironmentReporter : ReportSection
{
    /// <summary>
    /// When null, Refresh does nothing; otherwise every collector reads its flag, and some read
    /// their filter list, from here.
    /// </summary>
    private readonly EnvironmentReportOptions reportOptions = null;

    /// <summary>
    /// Reassigned on every Refresh; the `as` cast leaves it null when the service is missing or of
    /// another type, and then the virtual machine fields are skipped.
    /// </summary>
    private IEnvironmentInformation environmentInformation = null;

    public EnvironmentReporter(JsonObject report, EnvironmentReportOptions reportOptions) : base(report)
    {
        this.reportOptions = reportOptions;
    }

    public override void Refresh()
    {
        if (reportOptions == null)
        {
            return;
        }

        // Must run before GetVirtualMachineInfo, which reads this field.
        environmentInformation = LicenseServices.Current.GetService(typeof(IEnvironmentInformation)) as IEnvironmentInformation;

        JsonObject environmentReport = new JsonObject();

        GetUserInfo(environmentReport);
        GetProcessInfo(environmentReport);
        GetVirtualMachineInfo(environmentReport);
        GetAssemblies(environmentReport);
        GetEnvironmentVariables(environmentReport);
        GetProcesses(environmentReport);

        // Runs after all collectors so that exceptions recorded by any of them end up in this
        // section.
        AttachExceptions(environmentReport);

        Target.AddProperty(StringDecoder.DecodeString("", 59874), environmentReport);
    }

    private void GetProcessInfo(JsonObject targetReport)
    {
        if (!reportOptions.CollectApplicationInformation)
        {
            return;
        }

        try
        {
            // Delegates to another section that writes into the same target object with the same
            // options.
            new EnvironmentReportSection(targetReport, reportOptions).Refresh();
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }

    private void GetUserInfo(JsonObject targetReport)
    {
        if (!reportOptions.CollectUserInformation)
        {
            return;
        }

        try
        {
            targetReport.AddProperty(StringDecoder.DecodeString("", 61239), Environment.UserName);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }

    private void GetVirtualMachineInfo(JsonObject targetReport)
    {

        if (reportOptions.CollectVirtualMachineInformation is false)
        {
            return;
        }

        if (environmentInformation is null)
        {
            return;
        }

        try
        {
            targetReport.AddProperty(StringDecoder.DecodeString("", 59500), environmentInformation.IsVirtualEnvironment);
            targetReport.AddIfNotEmpty(StringDecoder.DecodeString("", 60550), environmentInformation.VirtualEnvironment);
            targetReport.AddProperty(StringDecoder.DecodeString("", 63408), environmentInformation.IsSystemClockRollback);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }

    private void GetEnvironmentVariables(JsonObject targetReport)
    {
        if (reportOptions.CollectEnvironmentVariables is false)
        {
            return;
        }

        List<string> environmentVariablesList = this.reportOptions.EnvironmentVariables;

        try
        {
            JsonObject environmentVariablesObject = new JsonObject();
            // Only variables whose names match the configured list, compared ordinally and
            // ignoring case, are copied; AddIfNotNull leaves out null values.
            foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables())
            {
                var keyString = (string)entry.Key;
                if (Utilities.ListContainsMatch(environmentVariablesList, keyString, StringComparison.OrdinalIgnoreCase))
                {
                    environmentVariablesObject.AddIfNotNull(keyString, entry.Value);
                }
            }

            // Added only when the whole loop succeeds; an exception leaves the variables object
            // out entirely.
            targetReport.AddProperty(StringDecoder.DecodeString("", 59955), environmentVariablesObject);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }

    private void GetAssemblies(JsonObject targetReport)
    {
        if (reportOptions.CollectLoadedAssemblies is false)
        {
            return;
        }

        List<JsonNode> loadedAssembliesList = new List<JsonNode>();
        List<string> assemblyNamesList = this.reportOptions.AssemblyNames;

        try
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            int assemblyIndex = 0;

            while (assemblyIndex < assemblies.Length)
            {
                Assembly assembly = assemblies[assemblyIndex];

                if (Utilities.ListContainsMatch(assemblyNamesList, assembly.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    loadedAssembliesList.Add(Utilities.BuildAssemblyReport(assembly));
                }

                ++assemblyIndex;
            }
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }

        // Added even after an exception, so the list holds whichever matching assemblies were
        // reported before the failure, possibly none.
        targetReport.AddProperty(StringDecoder.DecodeString("", 59145), loadedAssembliesList);
    }

    private void GetProcesses(JsonObject targetReport)
    {
        if (reportOptions.CollectProcessInformation is false)
        {
            return;
        }

        List<JsonNode> processesList = new List<JsonNode>();
        List<string> processNamesList = this.reportOptions.ProcessNames;

        try
        {
            Process[] processes = Process.GetProcesses();
            int processIndex = 0;

            while (processIndex < processes.Length)
            {
                Process process = processes[processIndex];

                // Isolates one process: if reading its name or building its report throws, that
                // process is left out and the loop moves on to the next.
                try
                {
                    if (Utilities.ListContainsMatch(processNamesList, process.ProcessName, StringComparison.OrdinalIgnoreCase))
                    {
                        processesList.Add(Utilities.BuildProcessReport(process, false));
                    }
                }
                catch
                {
                }
                // Each Process returned by GetProcesses is disposed once inspected, whether or not
                // it matched.
                process.Dispose();
                ++processIndex;
            }
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }

        // As with assemblies, the list is added even when the outer loop failed partway, holding
        // only the processes reported so far.
        targetReport.AddProperty(StringDecoder.DecodeString("", 58596), processesList);
    }
}
