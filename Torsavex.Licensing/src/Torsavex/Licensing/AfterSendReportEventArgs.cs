using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Event args after sending report.
    /// </summary>
    public class AfterSendReportEventArgs : EventArgs
    {
        private readonly Report report;
        private readonly Exception error;

        /// <summary>
        /// Report.
        /// </summary>
        public Report Report
        {
            get { return this.report; }
        }

        /// <summary>
        /// Error.
        /// </summary>
        public Exception Error
        {
            get { return this.error; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AfterSendReportEventArgs"/> class.
        /// </summary>
        public AfterSendReportEventArgs(Report report, Exception error)
        {
            this.report = report;
            this.error = error;
        }
    }
}
