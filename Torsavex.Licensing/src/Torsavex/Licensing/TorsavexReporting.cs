/*
 * Sends a report as a JSON POST to the configured service URL through one process-wide instance
 * made by Create. Send checks that ServiceUrl and ApiKey are set and raises BeforeSendReport so
 * handlers can cancel. It then builds the report and posts it, trying again after connection
 * failures and timeouts. Each request carries a bearer token built from the API key, random bytes,
 * the current time and a digest seeded by TokenSeed. AfterSendReport is raised whenever the
 * build-and-send stage ends, with or without an error.
 */
using System;
using System.Net;
using System.IO;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Torsavex reporting instance.
    /// </summary>
    public sealed class TorsavexReporting : IReportSender
    {
        /// <summary>
        /// Creates the instance of a reporter.
        /// </summary>
        public static TorsavexReporting Create(TorsavexReportingConfiguration configuration)
        {
            // The lock makes the check and the assignment one step, so two concurrent callers
            // cannot both create an instance, and any later call throws.
            lock (syncRoot)
            {
                if (instance != null)
                {
                    throw new InvalidOperationException("Torsavex reporting already exists.");
                }
                instance = new TorsavexReporting(configuration);
            }
            return instance;
        }

        /// <summary>
        /// Torsavex reporting instance.
        /// </summary>
        public static TorsavexReporting Instance
        {
            // Null until Create has succeeded.
            get { return instance; }
        }

        private TorsavexReportingConfiguration configuration;

        /// <summary>
        /// Before send report event.
        /// </summary>
        public event EventHandler<BeforeSendReportEventArgs> BeforeSendReport;

        /// <summary>
        /// After send report event.
        /// </summary>
        public event EventHandler<AfterSendReportEventArgs> AfterSendReport;

        /// <summary>
        /// Initializes a new instance of the <see cref="TorsavexReporting"/> class.
        /// </summary>
        internal TorsavexReporting(TorsavexReportingConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            this.configuration = configuration;
        }

        /// <summary>
        /// Configuration
        /// </summary>
        public TorsavexReportingConfiguration Configuration
        {
            get { return this.configuration; }
        }

        /// <summary>
        /// Sends the report.
        /// </summary>
        public bool Send(Report report)
        {
            // A missing URL or key returns false before either event is raised.
            if (!this.CheckValidConfiguration())
            {
                return false;
            }

            // A cancelled send returns false without building the report or raising
            // AfterSendReport.
            if (this.FireBeforeSendReport(report))
            {
                return false;
            }

            Exception lastException = null;

            try
            {
                // Build runs inside the try, so AfterSendReport still fires if it throws; the
                // exception then reaches the caller.
                report.Build();

                // The do-while makes one attempt plus RetryCount retries, so the default of 3
                // allows up to four requests.
                Int32 retry = this.Configuration.RetryCount;
                do
                {
                    try
                    {
                        using var webResponse = this.CreateRequest(report).GetResponse() as HttpWebResponse;

                        if (webResponse != null)
                        {
                            // Any non-OK status returns false without a retry, and the finally
                            // block still raises AfterSendReport.
                            return webResponse.StatusCode == HttpStatusCode.OK;
                        }
                    }
                    catch (WebException ex)
                    {
                        lastException = ex;
                        if (ex.Status == WebExceptionStatus.ConnectFailure ||
                           ex.Status == WebExceptionStatus.Timeout)
                        {
                            // In a do-while, continue jumps to the condition, so retries stop once
                            // the count is used up.
                            continue;
                        }
                        // Other web failures, such as an HTTP error status that GetResponse
                        // reports as a WebException, end the loop at once.
                        break;
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                        break;
                    }
                }
                while (retry-- > 0);
            }
            finally
            {
                this.FireAfterSendReport(report, lastException);
            }

            return false;
        }

        private Boolean FireBeforeSendReport(Report report)
        {
            var eventArgs = new BeforeSendReportEventArgs(report);
            // Copying the delegate to a local keeps a concurrent unsubscribe from leaving it null
            // between the check and the call.
            var ev = this.BeforeSendReport;
            if (ev != null)
            {
                ev(this, eventArgs);
            }
            // Handlers report cancellation through the one args object they all share.
            return eventArgs.Cancel;
        }

        private void FireAfterSendReport(Report report, Exception ex)
        {
            var ev = this.AfterSendReport;
            if (ev != null)
            {
                ev(this, new AfterSendReportEventArgs(report, ex));
            }
        }

        private Boolean CheckValidConfiguration()
        {
            return
                !String.IsNullOrEmpty(this.Configuration.ServiceUrl) &&
                !String.IsNullOrEmpty(this.Configuration.ApiKey);
        }

        private HttpWebRequest CreateRequest(Report report)
        {
            // The body is written here, so GetResponse in Send only reads the reply, and each
            // attempt builds a fresh request.
            var webRequest = (HttpWebRequest)WebRequest.Create(this.Configuration.ServiceUrl);
            webRequest.Method = "POST";

            if (!String.IsNullOrEmpty(this.Configuration.ApiKey))
            {
                String token = this.CreateToken();
                webRequest.Headers.Add("Authorization", "Bearer " + token);
            }

            if (!String.IsNullOrEmpty(this.Configuration.ApiVersion))
            {
                webRequest.Headers.Add("X-Api-Version", this.Configuration.ApiVersion);
            }

            webRequest.ContentType = "application/json";

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(report.Content);
            // ContentLength has to be set before the request stream is opened.
            webRequest.ContentLength = bytes.Length;
            using (var stream = webRequest.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
            return webRequest;
        }

        private String CreateToken()
        {
            var apiKey = this.Configuration.ApiKey;

            var epochTimeSpan = DateTime.UtcNow - DateTime.UnixEpoch;

            byte[] data = new byte[8];
            new CryptoRandom().NextBytes(data);

            // Seconds since the Unix epoch are rounded to an unsigned 64-bit value and laid out in
            // the platform's byte order.
            var totalSecondsInBytes = BitConverter.GetBytes(Convert.ToUInt64(epochTimeSpan.TotalSeconds));

            // The 16-byte message is the 8 random bytes followed by the 8 time bytes.
            var message = new byte[16];
            data.CopyTo(message, 0);
            totalSecondsInBytes.CopyTo(message, 8);

            var hmac = new DigestBuilder(this.Configuration.TokenSeed);
            var digest = hmac.ComputeHash(message, 0, 16);

            // The token has the form key.message.digest, and the 16-byte message always encodes to
            // 24 Base64 characters ending in two padding signs.
            return String.Format("{0}.{1}.{2}", apiKey, Convert.ToBase64String(message), Convert.ToBase64String(digest));
        }

        private static Object syncRoot = new Object();

        private static TorsavexReporting instance = null;
    }
}
