using System;
using System.Linq;
using Serilog.Events;

namespace vortex.compiler.Config
{
    /// <summary>
    /// The command line options, as the console's parser fills them.
    /// </summary>
    public class BuilderArgs
    {
        public string SolutionFile { get; set; }
        public string ConfigFile { get; set; }
        public string AttributeDirectives { get; set; }
        public string OutputDirectory { get; set; }
        public bool CreatePlcLibraries { get; set; }
        public bool CloseVisualStudionOnDone { get; set; }
        public bool UpdateControllerVersionInfo { get; set; }
        public bool InstallProjectLibraries { get; set; }
        public string Verbosity { get; set; }
        public bool XmlRetrieval { get; set; }
        public bool BuildConnectorProjects { get; set; }
        public bool DoInferUnknownTypes { get; set; }
        public bool DoesRequireVsInstance { get; set; }

        /// <summary>
        /// The first level whose name starts with Verbosity, case aside: "Info" gives Information,
        /// "warn" Warning. A name that matches none throws.
        /// </summary>
        public LogEventLevel GetVerbosity()
        {
            return Enum.GetValues(typeof(LogEventLevel)).Cast<LogEventLevel>()
                .First(l => l.ToString().StartsWith(Verbosity, StringComparison.OrdinalIgnoreCase));
        }
    }
}
