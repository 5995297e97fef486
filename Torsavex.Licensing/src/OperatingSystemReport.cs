using System;

internal sealed class OperatingSystemReport : ReportSection
{
    public OperatingSystemReport(JsonObject target) : base(target)
    {
    }

    public override void Refresh()
    {
        try
        {
            var osVersion = Environment.OSVersion;
            if (osVersion == null) return;

            JsonObject osInfoGenerator = new JsonObject();
            osInfoGenerator.AddProperty("Platform", osVersion.Platform);
            osInfoGenerator.AddProperty("Version", osVersion.Version);
            osInfoGenerator.AddProperty("ServicePack", osVersion.ServicePack);
            osInfoGenerator.AddProperty("Is64BitOperatingSystem", Environment.Is64BitOperatingSystem);

            Target.AddProperty("OsInfo", osInfoGenerator);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }
}
