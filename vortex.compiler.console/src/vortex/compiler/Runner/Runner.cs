using System.IO;
using System.Linq;
using vortex.compiler.Compiler.VSolution;
using vortex.compiler.Config;
using vortex.compiler.console;

namespace vortex.compiler.Runner
{
    /// <summary>
    /// The modes of one run, on the solution and settings Solution.Config holds.
    /// </summary>
    public class Runner
    {
        private Runner()
        {
        }

        public static Runner Get { get; } = new Runner();

        /// <summary>
        /// Generates the sources, then builds the connector projects (-b), installs the projects'
        /// libraries (-l) and closes the solution (-q) as the settings ask.
        /// </summary>
        public void CompileAndBuildSolution()
        {
            BuilderAdapter.GetSolutionGenerateCode();

            if (Solution.Config.BuildConnectorProjects)
                Solution.AdapterSolution.BuildConnectorProjects();

            if (Solution.Config.InstallProjectLibraries)
                foreach (var project in Solution.AdapterSolution.PlcProjectsList)
                    project.InstallProjectLibraries();

            if (Solution.Config.CloseVisualStudionOnDone)
                Solution.AdapterSolution.CloseSolution();
        }

        public void CompileControllerLibraries()
        {
            BuilderAdapter.GetSolutionGenerateCode();
            Solution.AdapterSolution.CompileLibraries();
        }

        public void ControllerLibrariesVersionInfo()
        {
            var solution = Solution.AdapterSolution;
            solution.UpdateLibraryVersionInfo(solution.GetLibrariesVersionInfoForLateUpdate());
        }

        /// <summary>
        /// Runs as the command line does with its defaults from vortexDirectory: its
        /// vortex_config.json, its out folder and the one .sln of its parent folder.
        /// </summary>
        public void Run(string vortexDirectory)
        {
            var args = new BuilderArgs
            {
                ConfigFile = Path.Combine(vortexDirectory, "vortex_config.json"),
                AttributeDirectives = "wpf+clr",
                OutputDirectory = Path.Combine(vortexDirectory, "out"),
                SolutionFile = Directory.EnumerateFiles(Path.GetFullPath(Path.Combine(vortexDirectory, "..")), "*.sln").Single()
            };

            Solution.Config.Load(args);
            if (Solution.Config.UpdateControllerVersionInfo)
            {
                ControllerLibrariesVersionInfo();
            }
            else if (Solution.Config.CreatePlcLibraries)
            {
                CompileControllerLibraries();
            }
            else CompileAndBuildSolution();
        }
    }
}
