/*
 * Builds a SystemReport object. When options exist, it can first add system identity fields, then
 * runs each enabled report section against a shared collector. If a section throws, the exception
 * is recorded and the remaining sections still run. At the end it attaches the recorded exceptions
 * to the collector and places the collector on the target under SystemReport.
 */
using System;
using System.Collections.Generic;
using Torsavex.Licensing;

internal sealed class SystemReportBuilder : ReportSection
{
    private SystemReportOptions _options;
    private ISystemInformation _systemInformation;

    public SystemReportBuilder(JsonObject parent, SystemReportOptions options) : base(parent)
    {
        _options = options;
    }

    public override void Refresh()
    {
        // With null options, no SystemReport property is added at all.
        if (_options == null) return;

        var collector = new JsonObject();

        // This is fetched before AddSystemInformation, which reads the field and skips its work
        // when it is null.
        _systemInformation = LicenseServices.Current.GetService(typeof(ISystemInformation)) as ISystemInformation;

        AddSystemInformation(collector);

        List<ReportSection> steps = new List<ReportSection>();
        if (_options.CollectMemoryInformation) steps.Add(new MemoryReport(collector));
        if (_options.CollectOsInformation) steps.Add(new OperatingSystemReport(collector));
        if (_options.CollectProcessorInformation) steps.Add(new ProcessorReport(collector));
        if (_options.CollectDiskInformation) steps.Add(new EmptyReportSection(collector));
        if (_options.CollectDisplayInformation) steps.Add(new PlaceholderReportSection(collector));
        if (_options.CollectNetworkInformation) steps.Add(new NetworkReport(collector));

        // The catch for each step lets later sections run after one throws, for example when
        // ProcessorReport propagates a service error.
        foreach (ReportSection s in steps)
        {
            try
            {
                s.Refresh();
            }
            catch (Exception ex)
            {
                RecordException(ex);
            }
        }

        AttachExceptions(collector);
        // This is added even when every option is off, in which case the collector holds only what
        // AttachExceptions adds.
        Target.AddProperty("SystemReport", collector);
    }

    private void AddSystemInformation(JsonObject report)
    {
        if (!_options.CollectSystemInformation) return;
        if (_systemInformation == null) return;

        try
        {
            report.AddIfNotEmpty("SystemName", _systemInformation.SystemName);
            report.AddIfNotEmpty("SystemManufacturer", _systemInformation.SystemManufacturer);
            report.AddIfNotEmpty("SystemProductName", _systemInformation.SystemProductName);
            report.AddIfNotEmpty("MotherboardSerialNumber", _systemInformation.MotherboardSerialNumber);
            report.AddIfNotEmpty("BiosSerialNumber", _systemInformation.BiosSerialNumber);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }
}
