/// <summary>
/// Refresh adds nothing, so enabling this section leaves the target unchanged.
/// </summary>
internal sealed class NetworkReport : ReportSection
{
    public NetworkReport(JsonObject parent) : base(parent)
    {
    }

    public override void Refresh()
    {
    }
}
