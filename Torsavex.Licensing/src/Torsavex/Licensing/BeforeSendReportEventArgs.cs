using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// The event arguments of the <see cref="TorsavexReporting.BeforeSendReport"/> event.
    /// </summary>
    public class BeforeSendReportEventArgs : EventArgs
    {
        private readonly Report report;
        private bool cancel;
        
        /// <summary>
        /// Gets the report which is about to be send.
        /// </summary>
        public Report Report
        {
            get
            {
                return this.report;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether @this report should be canceled.
        /// </summary>
        /// <returns>True if @this report send should be canceled; otherwise, false.</returns>
        public bool Cancel
        {
            get
            {
                return this.cancel;
            }
            set
            {
                this.cancel = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BeforeSendReportEventArgs"/> class.
        /// </summary>
        /// <param name="report">Report which is about to be send.</param>
        public BeforeSendReportEventArgs(Report report)
        {
            this.report = report;
        }
    }
}
