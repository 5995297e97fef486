/*
 * Adds an OsInfo object with the platform, version, service pack and 64-bit flag from Environment
 * to the target.
 */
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

            JsonObject osInfo = new JsonObject();
            osInfo.AddProperty("Platform", osVersion.Platform);
            osInfo.AddProperty("Version", osVersion.Version);
            osInfo.AddProperty("ServicePack", osVersion.ServicePack);
            osInfo.AddProperty("Is64BitOperatingSystem", Environment.Is64BitOperatingSystem);

            // This is attached last, so if any read above throws, Target gets no partial OsInfo
            // and the exception is recorded instead.
            Target.AddProperty("OsInfo", osInfo);
        }
        catch (Exception ex)
        {
            RecordException(ex);
        }
    }
}
