/*
 * Settings for output project generation: source, project and library output directories, flags
 * for publishing libraries and linking inferred types, and external source outputs.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project
{
    public class OutputProjectConfig {

        /// <summary>
        /// Starts as an empty list, so callers can enumerate it without a null check.
        /// </summary>
        public IEnumerable<(string path, string resultFile)> ExternalSourcesOutput { get; set; } = new List<(string path, string resultFile)>();
        /// <summary>
        /// The constructor is private, so instances are made only through Create.
        /// </summary>
        private OutputProjectConfig () { }
        public static OutputProjectConfig Create () {
            return new OutputProjectConfig ();
        }
        public string SourceOutputDirectory { get; set; }
        public string ProjectOutputDirectory { get; set; }
        public string LibraryOutputDirectory { get; set; }
        public bool PublishLibraries { get; set; }
        public bool LinkInferredTypes { get; set; }
    }
}
