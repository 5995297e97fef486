/*
 * Holds a single shared Serilog logger that writes to the colored console and to the file pal.txt,
 * each filtered at the configured verbosity.
 */
using Serilog;
using Serilog.Events;

namespace Vortex.Adapter.Project
{
    public class Reporter
    {
        /// <summary>
        /// Read only when the instance is built, so it must be set before the first Instance
        /// access; later changes do not affect the existing logger.
        /// </summary>
        public static LogEventLevel VerbosityLevel { get; set; }
        private ILogger _logger;

        private static Reporter instance;

        private Reporter()
        {
            // The logger's minimum level is Verbose, so each sink does its own filtering at
            // VerbosityLevel; the file sink caps each file at 10,000,000 bytes and keeps at most
            // 31 files.
            _logger = new LoggerConfiguration()
                .MinimumLevel
                .Verbose()
                .WriteTo
                .ColoredConsole(
                    restrictedToMinimumLevel: VerbosityLevel,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss} {Level:u3} {Message}{NewLine}{Exception}")
                .WriteTo
                .File("pal.txt",
                    restrictedToMinimumLevel: VerbosityLevel,
                    outputTemplate:
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 10000000L,
                    retainedFileCountLimit: 31)
                .CreateLogger();

        }

        public ILogger Logger
        {
            get
            {
                return _logger;
            }
        }


        public static Reporter Instance
        {
            get
            {
                // The first access builds the instance, and later accesses return that same one.
                if (instance == null)
                {
                    instance = new Reporter();
                }
                return instance;
            }
        }

    }


}
