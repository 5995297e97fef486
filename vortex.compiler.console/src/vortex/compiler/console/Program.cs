using CommandLine;
using Fclp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using vortex.compiler.Runner;
using vortex.compiler.console.runner;
using vortex.compiler.Config;


namespace vortex.compiler.console
{
    internal class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var info = Assembly.GetExecutingAssembly().CustomAttributes
              .Where(p => p.AttributeType == typeof(AssemblyInformationalVersionAttribute))
              .FirstOrDefault()
              .ConstructorArguments.FirstOrDefault().Value?.ToString();

            var fileInfo = Assembly.GetExecutingAssembly().CustomAttributes
              .Where(p => p.AttributeType == typeof(AssemblyFileVersionAttribute))
              .FirstOrDefault()
              .ConstructorArguments.FirstOrDefault().Value?.ToString();

            Console.WriteLine("Talrivo compiler cli version : " + fileInfo + " / " + info);

#if DEBUG
            Previous(args);
#else
            Previous(args);
#endif
        }

        private class Options
        {
            static readonly string currentDirectory = Environment.CurrentDirectory;
            [Option('s', "solution", Required = false, HelpText = "Compiler config file", Default = null)]
            public string SolutionFile { get; set; }
            [Option('c', "config", Required = false, HelpText = "Compiler config file", Default = "vortex_config.json")]
            public string ConfigFile { get; set; }
            [Option('d', "directives", Required = false, HelpText = "Attribute directives", Default = "wpf+clr")]
            public string AttributeDirectives { get; set; }
            [Option('o', "output", Required = false, HelpText = "Compile product output directory", Default = "out")]
            public string OutputDirectory { get; set; }
            [Option('p', "publish", Required = false, HelpText = "Creates and installs plc libraries", Default = false)]
            public string CreatePlcLibraries { get; set; }
            [Option('q', "quit-when-done", Required = false, HelpText = "Closes VS instance when done", Default = "wpf+clr")]
            public string CloseVisualStudionOnDone { get; set; }
            [Option('i', "update-plc-project-version", Required = false, HelpText = "Updates plc project version from connector project assembly info or project file", Default = "wpf+clr")]
            public string UpdateControllerVersionInfo { get; set; }
            [Option('l', "install-libraries", Required = false, HelpText = "Install plc library into systems (libraries with the same version are overwritten)", Default = "wpf+clr")]
            public string InstallProjectLibraries { get; set; }
            [Option('v', "verbosity", Required = false, HelpText = "Verbosity", Default = "wpf+clr")]
            public string Verbosity { get; set; }
            [Option('b', "build-output-projects", Required = false, HelpText = "Build output project (Twin)", Default = "wpf+clr")]
            public string BuildConnectorProjects { get; set; }
            [Option('x', "infer-unknonwn-types", Required = false, HelpText = "Infers unknown type form tmc file (internal use only, might be not available)", Default = "wpf+clr")]
            public string DoInferUnknownTypes { get; set; }
        }

        static void Direct(string[] args)
        {
            CommandLine.Parser.Default.ParseArguments<Options>(args).WithParsed(RunOptions)
               .WithNotParsed(HandleParseError);
        }
        static void RunOptions(Options opts)
        {

        }

        private static IEnumerable<string> InferSolutionFile()
        {
            var files = (from file in Directory.EnumerateFiles(Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, "..")))
                         select file).ToList<string>();
            var solutionFiles = files.FindAll(p => p.EndsWith(".sln"));
            return solutionFiles;
        }

        static void HandleParseError(IEnumerable<Error> errs)
        {
        }

        static void Previous(string[] args)
        {
            var p = new FluentCommandLineParser<BuilderArgs>();

            string currentPath = Environment.CurrentDirectory;
            p.Setup(arg => arg.ConfigFile)
             .As('c', "config")
             .SetDefault(Path.Combine(currentPath, "vortex_config.json"));

            p.Setup(arg => arg.AttributeDirectives)
            .As('d', "directives")
            .SetDefault("wpf+clr");

            p.Setup(arg => arg.OutputDirectory)
            .As('o', "output")
            .SetDefault(Path.Combine(currentPath, "out"));

            p.Setup(arg => arg.CreatePlcLibraries)
            .As('p', "publish")
            .SetDefault(false);


            p.Setup(arg => arg.CloseVisualStudionOnDone)
            .As('q', "quit_on_done")
            .SetDefault(false);

            p.Setup(arg => arg.UpdateControllerVersionInfo)
            .As('i', "update_controller_version")
            .SetDefault(false);

            p.Setup(arg => arg.InstallProjectLibraries)
            .As('l', "compile_library_only")
            .SetDefault(false);

            p.Setup(arg => arg.Verbosity)
            .As('v')
            .SetDefault("Info");

            p.Setup(arg => arg.XmlRetrieval)
            .As('r')
            .SetDefault(false);

            p.Setup(arg => arg.BuildConnectorProjects)
            .As('b')
            .SetDefault(false);

            p.Setup(arg => arg.DoInferUnknownTypes)
            .As('x')
            .SetDefault(false);

            p.Setup(arg => arg.DoesRequireVsInstance)
            .As('n')
            .SetDefault(true);

            var files = (from file in Directory.EnumerateFiles(Path.GetFullPath(Path.Combine(currentPath, "..")))
                         select file).ToList<string>();
            var output = files.FindAll(f => f.EndsWith(".sln"));

            if (output.Count == 1)
                p.Setup(arg => arg.SolutionFile)
                .As('s', "solution")
                .SetDefault(output[0]);
            else
                p.Setup(arg => arg.SolutionFile)
                .As('s', "solution")
                .Required();

            ICommandLineParserResult result = p.Parse(args);

            if (!result.HasErrors)
            {
                Reporter.VerbosityLevel = p.Object.GetVerbosity();
                Vortex.Adapter.Project.Reporter.VerbosityLevel = Reporter.VerbosityLevel;
                var fileInfo = Assembly.GetExecutingAssembly().CustomAttributes
              .Where(p1 => p1.AttributeType == typeof(AssemblyFileVersionAttribute))
              .FirstOrDefault()
              .ConstructorArguments.FirstOrDefault().Value?.ToString();

                var info = Assembly.GetExecutingAssembly().CustomAttributes
               .Where(p1 => p1.AttributeType == typeof(AssemblyInformationalVersionAttribute))
               .FirstOrDefault()
               .ConstructorArguments.FirstOrDefault().Value?.ToString();

                Reporter.Instance.Information("Builder version : " + fileInfo + " / " + info);
                try
                {
                    Compiler.VSolution.Solution.Config.Load(p.Object);
                    if (Compiler.VSolution.Solution.Config.UpdateControllerVersionInfo == true)
                    {
                        Runner.Runner.Get.ControllerLibrariesVersionInfo();
                    }
                    else if (Compiler.VSolution.Solution.Config.CreatePlcLibraries == true)
                    {
                        Runner.Runner.Get.CompileControllerLibraries();
                    }

                    else Runner.Runner.Get.CompileAndBuildSolution();
                }
                catch (Exception e)
                {
                    if (Reporter.VerbosityLevel < VerbosityLevel.VERBOSE)
                    {
                        Reporter.Instance.Error(e, e.ToString());
                    }
                    else
                    {
                        Reporter.Instance.Error(e.Message, "", "", 0, 0, "");
                    }

                    Environment.Exit(707);
                }
            }
            else
            {
                Reporter.Instance.Error(result.ErrorText, "", "", 0, 0, "");
                Environment.Exit(4);
            }
        }

    }
}
