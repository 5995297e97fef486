/*
 * Sends an exit event to Application Insights through one shared client. Flush builds the event
 * and lets SetupApplicationInsightsSupportProperties stamp it with version and user properties.
 * Those values come from the calling assembly's informational and file version attributes. Flush
 * then tracks the event and starts the client's flush on a background task without waiting for it.
 */
#region Snippet:ApplicationInsights_using
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Reflection;
using System.Linq;
using System.Threading.Tasks;
#endregion

namespace vortex.quaronor
{
    static class TelemetryChannel
    {   
        static string versionToken;
        static string userNameToken;

        private static readonly TelemetryClient client = new TelemetryClient(new TelemetryConfiguration("INSTRUMENTATION_KEY_GOES_HERE"));
     
        internal static string GetVersionToken() => versionToken;
        internal static void SetVersionToken(string value) => versionToken = value;
        internal static string GetUserNameToken() => userNameToken;
        internal static void SetUserNameToken(string value) => userNameToken = value;

        #region Snippet:ApplicationInsights_MyTelemetryBase
        /// <summary>
        /// Set standard property values
        /// </summary>
        internal static ISupportProperties SetupApplicationInsightsSupportProperties(this ISupportProperties telemetry)
        {   
            // Each attribute found overwrites its token on every call. If an attribute is absent,
            // its token keeps an earlier call's value or stays null.
            foreach (CustomAttributeData customAttributeData in Assembly.GetCallingAssembly().CustomAttributes)
            {
                if (customAttributeData.AttributeType == typeof(AssemblyInformationalVersionAttribute))
                {
                    var arguments = customAttributeData.ConstructorArguments;
                    object str = arguments.FirstOrDefault().Value;
                    SetVersionToken(str.ToString());
                }

                if (customAttributeData.AttributeType == typeof(AssemblyFileVersionAttribute))
                {
                    var arguments = customAttributeData.ConstructorArguments;
                    object str = arguments.FirstOrDefault().Value;
                    // The user token is filled from the file version attribute.
                    SetUserNameToken(str.ToString());
                }
            }

            // nameof yields the key "versionToken", so the properties are stored under
            // "versionToken" and "user".
            telemetry.Properties[nameof(versionToken)] = GetVersionToken();
            telemetry.Properties["user"] = GetUserNameToken();

            return telemetry;
        }
        #endregion

        // Call this method at the end of a telemetry burst.
        // (Don't call it too frequently, because you'll exceed your quota.)
        internal static void Flush()
        {
            var eventTelemetry = new EventTelemetry("Vortex.exit");
            eventTelemetry.SetupApplicationInsightsSupportProperties();
            client.TrackEvent(eventTelemetry);

            // The flush runs on an unawaited thread-pool task, so this method returns before
            // sending finishes.
            Task.Run(() => client.Flush());
        }
    }
}
