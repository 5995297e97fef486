using Torsavex.Licensing;

internal sealed class ProcessorReport : ReportSection
{
    public ProcessorReport(JsonObject target) : base(target)
    {
    }

    public override void Refresh()
    {
        var sys = LicenseServices.Current.GetService(typeof(ISystemInformation)) as ISystemInformation;
        if (sys == null) return;

        JsonObject processorGenerator = new JsonObject();
        processorGenerator.AddIfNotEmpty("ProcessorId", sys.ProcessorId);
        processorGenerator.AddIfNotEmpty("ProcessorName", sys.ProcessorName);
        processorGenerator.AddIfNotEmpty("ProcessorType", sys.ProcessorType);
        processorGenerator.AddProperty("ProcessorFeatures", sys.ProcessorFeatures);
        processorGenerator.AddProperty("ProcessorCount", sys.ProcessorCount);
        processorGenerator.AddProperty("LogicalProcessorCount", sys.LogicalProcessorCount);

        Target.AddProperty("ProcessorInfo", new JsonObject[] { processorGenerator });
    }
}
