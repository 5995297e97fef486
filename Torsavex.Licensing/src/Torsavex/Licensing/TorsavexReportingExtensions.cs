using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// The torsavex reporting extension class.
    /// </summary>
    public static class TorsavexReportingExtensions
    {
        static Action<ExceptionReportOptions> reportExceptionsConfigAction;
        static Action<LicenseUsageReportOptions> reportLicenseUsageConfigAction;

        #region Exception Report
        /// <summary>
        /// Enables the automatical reporting of exceptions (and sending the acitvated report).
        /// </summary>
        /// <param name="self">The <see cref="TorsavexReporting"/> singleton.</param>
        /// <param name="configureOptions">Action callback to configure report otpions.</param>
        /// <returns>The <see cref="TorsavexReporting"/> for method chaining.</returns>
        public static TorsavexReporting ReportExceptions(this TorsavexReporting self, Action<ExceptionReportOptions> configureOptions = null)
        {
            lock (self)
            {
                reportExceptionsConfigAction = configureOptions;
                AppDomain.CurrentDomain.UnhandledException -= HandleUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
            }

            return self;
        }

        /// <summary>
        /// Instantly sends an exception report with the provided exception.
        /// </summary>
        /// <param name="self">The <see cref="TorsavexReporting"/> singleton.</param>
        /// <param name="e">The exception</param>
        /// <returns></returns>
        public static bool SendExceptionReport(this TorsavexReporting self, Exception e)
        {
            ExceptionReportOptions options = new ExceptionReportOptions();
            reportExceptionsConfigAction?.Invoke(options);

            ExceptionReport report = new ExceptionReport(e, options);
            return self.Send(report);
        }

        private static void HandleUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            var reporting = TorsavexReporting.Instance;
            if (reporting == null)
            {
                return;
            }

            if (args.ExceptionObject is Exception e)
            {
                SendExceptionReport(reporting, e);
            }
        }
        #endregion

        #region LicenseUsage Report
        /// <summary>
        /// Enables the automatical reporting of license usage and process run length
        /// </summary>
        /// <param name="self">The <see cref="TorsavexReporting"/> singelton</param>
        /// <param name="configureOptions">Action Callback to configure the report options</param>
        /// <returns>The <see cref="TorsavexReporting"/> for method chaining.</returns>
        public static TorsavexReporting ReportLicenseUsage(this TorsavexReporting self, Action<LicenseUsageReportOptions> configureOptions = null)
        {
            lock (self)
            {
                reportLicenseUsageConfigAction = configureOptions;
                if (LicenseServices.Current.GetService(typeof(ILicenseCache)) == null)
                {
                    LicenseServices.Current.AddService(typeof(ILicenseCache), new UsageTracker());
                    AppDomain.CurrentDomain.ProcessExit += HandleProcessExit;
                }
            }

            return self;
        }

        /// <summary>
        /// Instantly sends an LicenseUsageReport
        /// </summary>
        /// <param name="self">The <see cref="TorsavexReporting"/> singleton</param>
        /// <returns></returns>
        public static bool SendLicenseUsageReport(this TorsavexReporting self)
        {
            LicenseUsageReportOptions options = new LicenseUsageReportOptions();
            reportLicenseUsageConfigAction?.Invoke(options);

            LicenseUsageReport report = new LicenseUsageReport(options);
            return self.Send(report);
        }

        private static void HandleProcessExit(object sender, EventArgs args)
        {
            var reporting = TorsavexReporting.Instance;
            if (reporting == null)
            {
                return;
            }

            SendLicenseUsageReport(reporting);
        }
        #endregion
    }
}
