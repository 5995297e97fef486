/*
 * Copies total physical memory and current memory usage from the current ISystemInformation
 * service onto the target.
 */
using Torsavex.Licensing;

internal sealed class MemoryReport : ReportSection
{
    public MemoryReport(JsonObject target) : base(target)
    {
    }

    public override void Refresh()
    {
        var sys = LicenseServices.Current.GetService(typeof(ISystemInformation)) as ISystemInformation;
        // If the service is missing, nothing is added and nothing is recorded.
        if (sys == null) return;
        Target.AddProperty("TotalPhysicalMemory", sys.TotalPhysicalMemory);
        Target.AddProperty("CurrentMemoryUsage", sys.CurrentMemoryUsage);
    }
}
