/*
 * Builds one processor object from the current ISystemInformation service and stores it on the
 * target as a one-element ProcessorInfo array.
 */
using Torsavex.Licensing;

internal sealed class ProcessorReport : ReportSection
{
    public ProcessorReport(JsonObject target) : base(target)
    {
    }

    /// <summary>
    /// There is no try/catch here, so an exception from the service reaches the caller, where
    /// SystemReportBuilder catches it for each step.
    /// </summary>
    public override void Refresh()
    {
        var sys = LicenseServices.Current.GetService(typeof(ISystemInformation)) as ISystemInformation;
        if (sys == null) return;

        JsonObject processorInfo = new JsonObject();
        processorInfo.AddIfNotEmpty("ProcessorId", sys.ProcessorId);
        processorInfo.AddIfNotEmpty("ProcessorName", sys.ProcessorName);
        processorInfo.AddIfNotEmpty("ProcessorType", sys.ProcessorType);
        processorInfo.AddProperty("ProcessorFeatures", sys.ProcessorFeatures);
        processorInfo.AddProperty("ProcessorCount", sys.ProcessorCount);
        processorInfo.AddProperty("LogicalProcessorCount", sys.LogicalProcessorCount);

        // The value is an array, though only one entry is built here.
        Target.AddProperty("ProcessorInfo", new JsonObject[] { processorInfo });
    }
}
