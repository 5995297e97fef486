/*
 * Sections fill a shared JsonObject, given at construction, when Refresh is called. The base class
 * keeps a per-section list of exception reports that subclasses can add to and copy into a report.
 * The environment section writes application name and version, debugger state and process details,
 * while the empty and placeholder sections write nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Torsavex.Licensing;

internal sealed class EnvironmentReportSection : ReportSection
{
    private EnvironmentReportOptions environmentReportOptions;

    public EnvironmentReportSection(JsonObject target, EnvironmentReportOptions environmentReportOptions) : base(target)
    {
        this.environmentReportOptions = environmentReportOptions;
    }
    
    public override void Refresh()
    {
        // If no IEnvironmentInformation service is registered, the application fields are skipped
        // but the rest is still written.
        var currentProvider = LicenseServices.Current.GetService(typeof(IEnvironmentInformation)) as IEnvironmentInformation;
        if (currentProvider != null)
        {
            this.Target.AddIfNotEmpty("ApplicationName", currentProvider.ApplicationName);
            this.Target.AddIfNotEmpty("ApplicationVersion", currentProvider.ApplicationVersion);
        }

        this.Target.AddProperty("IsDebuggerAttached", Debugger.IsAttached);

        using Process currentProcess = Process.GetCurrentProcess();
        // The key receives the whole object from BuildProcessReport; the option decides whether
        // loaded modules are collected.
        this.Target.AddProperty("ProcessDateTimeStarted", Utilities.BuildProcessReport(currentProcess, environmentReportOptions.CollectLoadedModules));
    }
}

internal abstract class ReportSection : IRefreshable
{
    private JsonObject target;
    
    private readonly List<JsonObject> exceptions;
    
    public abstract void Refresh();
    public List<JsonObject> Exceptions => exceptions;
    public JsonObject Target => target;

    public ReportSection(JsonObject target)
    {
        this.target = target;
        this.exceptions = new List<JsonObject>();
    }
    
    protected void AttachExceptions(JsonObject report)
    {
        // Sections that recorded nothing add no Exceptions key at all.
        if (this.Exceptions.Count > 0)
        {
            report.AddProperty("Exceptions", this.Exceptions);
        }
    }
    
    protected void RecordException(Exception ex)
    {
        try
        {
            // Building the report may itself fail; that failure is swallowed, so this exception is
            // simply not recorded.
            this.Exceptions.Add(Utilities.BuildExceptionReport(ex, false, true));
        }
        catch(Exception)
        {
            // supress exceptions in error report
        }
    }
}

internal sealed class EmptyReportSection : ReportSection
{
    public EmptyReportSection(JsonObject target) : base(target)
    {
    }

    public override void Refresh()
    {

    }
}


internal sealed class PlaceholderReportSection : ReportSection
{
    public PlaceholderReportSection(JsonObject target) : base(target)
    {
    }
    
    public override void Refresh()
    {
    }
}
