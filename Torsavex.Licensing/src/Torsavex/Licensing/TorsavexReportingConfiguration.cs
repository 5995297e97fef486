using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Torsavex reporting configuration.
    /// </summary>
    public class TorsavexReportingConfiguration
    {
        private String serviceUrl;
        private String apiKey;
        private String apiVersion;
        private Int32 retryCount;
        private Int32 tokenSeed;

        /// <summary>
        /// Url of reporting service.
        /// </summary>
        public String ServiceUrl
        {
            get { return this.serviceUrl; }
            set { this.serviceUrl = value; }
        }

        /// <summary>
        /// Api key used to identify the owner of HTTP request.
        /// </summary>
        public String ApiKey
        {
            get { return this.apiKey; }
            set { this.apiKey = value; }
        }

        /// <summary>
        /// Version of API corresponding to the current client request.
        /// </summary>
        public String ApiVersion
        {
            get { return this.apiVersion; }
            set { this.apiVersion = value; }
        }

        /// <summary>
        /// Count of reporting retry.
        /// </summary>
        /// <remarks>
        /// In case of failed web request because of reporting the retry will be requested.
        /// Default value is 3.
        /// </remarks>
        public Int32 RetryCount
        {
            get { return this.retryCount; }
            set { this.retryCount = value; }
        }

        /// <summary>
        /// User defined value used for token signing.
        /// </summary>
        public Int32 TokenSeed
        {
            get { return this.tokenSeed; }
            set { this.tokenSeed = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TorsavexReportingConfiguration"/> class.
        /// </summary>
        public TorsavexReportingConfiguration()
        {
            this.RetryCount = 3;
        }
    }
}
