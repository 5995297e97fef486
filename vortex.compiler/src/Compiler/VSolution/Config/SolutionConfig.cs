using System.IO;
using Newtonsoft.Json;
using Vortex.Adapter.Project.Direct;
using vortex.compiler.Config;

namespace vortex.compiler.Compiler.VSolution.Config
{
    /// <summary>
    /// The compiler's settings for one run: the command line options, then the settings of the
    /// config file (same names as these properties) over them.
    /// </summary>
    public class SolutionConfig
    {
        public string SolutionFile { get; set; }
        public string ConfigFile { get; set; }
        public string AttributeDirectives { get; set; }
        public string OutputDirectory { get; set; }
        public bool CreatePlcLibraries { get; set; }
        public bool CloseVisualStudionOnDone { get; set; }
        public bool UpdateControllerVersionInfo { get; set; }
        public bool InstallProjectLibraries { get; set; }
        public bool XmlRetrieval { get; set; }
        public bool BuildConnectorProjects { get; set; }
        public bool DoInferUnknownTypes { get; set; }

        /// <summary>
        /// When set, the generated types carry the library descriptors of their declarations.
        /// </summary>
        public bool IsLibraryCapable { get; set; }

        /// <summary>
        /// The same value as the direct adapter's VsInstance.DoRequireOpenSolution.
        /// </summary>
        public bool DoRequireOpenSolution
        {
            get => VsInstance.DoRequireOpenSolution;
            set => VsInstance.DoRequireOpenSolution = value;
        }

        [JsonIgnore]
        public TypeAttributesContainer TypeAttributesContainer { get; private set; }

        public void Load(BuilderArgs args)
        {
            SolutionFile = args.SolutionFile;
            ConfigFile = args.ConfigFile;
            AttributeDirectives = args.AttributeDirectives;
            OutputDirectory = args.OutputDirectory;
            CreatePlcLibraries = args.CreatePlcLibraries;
            CloseVisualStudionOnDone = args.CloseVisualStudionOnDone;
            UpdateControllerVersionInfo = args.UpdateControllerVersionInfo;
            InstallProjectLibraries = args.InstallProjectLibraries;
            XmlRetrieval = args.XmlRetrieval;
            BuildConnectorProjects = args.BuildConnectorProjects;
            DoInferUnknownTypes = args.DoInferUnknownTypes;

            if (ConfigFile != null && File.Exists(ConfigFile))
            {
                JsonConvert.PopulateObject(File.ReadAllText(ConfigFile), this);
            }

            TypeAttributesContainer = new TypeAttributesContainer(AttributeDirectives);
        }
    }
}
