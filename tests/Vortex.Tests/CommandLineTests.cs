/*
 * Runs the built compiler console program as a dotnet child process against a fresh copy of the
 * Sample solution. The tests check its exit code and log and the files it writes: generated
 * sources, the connector project, the PLC project and the library repository. RunProgram sets
 * environment variables for the child, such as XAE_SOLUTION and XAE_LIBRARY_REPOSITORY (the
 * variable the XAE shell's library manager reads as the folder of its System repository), and
 * returns stdout and stderr as one log. Several tests rerun the program on the same copy to check
 * that a second run changes nothing, or repairs what the test altered. ExtensionRunnerTests
 * instead drives the compiler inside the test process, in a collection that does not run in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Vortex.Adapter.Project.Direct;
using vortex.compiler;
using vortex.compiler.console.runner;
using Xunit;

namespace Vortex.Tests
{
    /// <summary>
    /// The built program as a process, as the README starts it.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Walks up from the test output folder until tests/Sample/Sample.sln exists, then copies
        /// every file under tests/Sample into a new temporary folder and returns that folder. Each
        /// test therefore changes only its own copy.
        /// </summary>
        internal static string CopySample()
        {
            var source = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(source, "tests", "Sample", "Sample.sln")))
            {
                source = Path.GetDirectoryName(source);
            }
            source = Path.Combine(source, "tests", "Sample");

            // CreateTempSubdirectory makes a new, uniquely named folder under the system temp
            // path, with the prefix sample.
            var target = Directory.CreateTempSubdirectory("sample").FullName;
            foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            {
                // Relative paths keep the sample's folder layout in the copy.
                var copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }

        /// <summary>
        /// Runs the program with no extra environment variables.
        /// </summary>
        private static (int ExitCode, string Output) RunProgram(string workingDirectory, params string[] args)
            => RunProgram(new Dictionary<string, string>(), workingDirectory, args);

        /// <summary>
        /// Starts dotnet with the console dll and the given arguments. Each given variable is set
        /// on the child's environment on top of what it inherits, and the result is the exit code
        /// with stdout followed by stderr.
        /// </summary>
        private static (int ExitCode, string Output) RunProgram(IDictionary<string, string> environment, string workingDirectory, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var variable in environment)
                start.Environment[variable.Key] = variable.Value;
            // The console dll is expected in the test's own output folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "vortex.compiler.console.dll"));
            foreach (var arg in args)
                start.ArgumentList.Add(arg);

            using var process = Process.Start(start);
            // Both streams are read asynchronously before the wait, so a full pipe cannot stall
            // the child while the test waits for it to exit.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            // A run that waits for a shell never ends by itself.
            if (!process.WaitForExit(180000))
                process.Kill(true);
            // The wait without a timeout returns only once the process has exited, killed or not,
            // so ExitCode can be read.
            process.WaitForExit();
            // Output and error are joined without a separator, and the assertions search the whole
            // log.
            return (process.ExitCode, output.Result + error.Result);
        }

        [Fact]
        public void CompilesTheSolutionThatTheShellHasOpen()
        {
            var sample = CopySample();
            var solution = Path.Combine(sample, "Sample.sln");
            var output = Path.Combine(sample, "out");

            // The solution reaches the shell through XAE_SOLUTION and the compiler through -s, and
            // output goes to sample/out.
            var (exitCode, log) = RunProgram(new Dictionary<string, string> { ["XAE_SOLUTION"] = solution }, sample, "-s", solution, "-o", output);

            // The log is the assertion message, so a failing run shows what the program printed.
            Assert.True(exitCode == 0, log);
            Assert.Contains("Tc system manager", log);
            // Each type of the sample is written exactly once somewhere under out and is also
            // present in the connector's out/_generated folder.
            foreach (var type in new[] { "FB_Motor", "MAIN", "ST_Settings", "U_Raw", "E_Mode", "GVL_Demo", "DemoSignalR" })
            {
                Assert.Single(Directory.EnumerateFiles(output, type + ".cs", SearchOption.AllDirectories));
                Assert.True(File.Exists(Path.Combine(sample, "DemoConnector", "out", "_generated", type + ".cs")));
            }
            Assert.True(File.Exists(Path.Combine(sample, "DemoConnector", "Properties", "Localizations.resx")));
            // The default directives (-d wpf+clr) put the block's clr attribute on its types.
            Assert.Contains("[System.ComponentModel.Category(\"Drives\")]", File.ReadAllText(Directory.EnumerateFiles(output, "FB_Motor.cs", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void InstallsTheReferencedLibraryIntoTheRepositoryAndReferencesItOnce()
        {
            var sample = CopySample();
            var solution = Path.Combine(sample, "Sample.sln");
            var plcProject = Path.Combine(sample, "Sample", "Demo", "Demo.plcproj");
            // Keeps the PLC project as shipped, so later steps can restore it before rerunning.
            var original = File.ReadAllText(plcProject);
            var repository = Path.Combine(sample, "repository");
            // XAE_LIBRARY_REPOSITORY points the System repository at a folder inside the copy;
            // without it the library manager would fall back to a folder in local application
            // data.
            var environment = new Dictionary<string, string> { ["XAE_SOLUTION"] = solution, ["XAE_LIBRARY_REPOSITORY"] = repository };
            // Returns the text of the single Resolution element, or null when the project has
            // none. Two such elements would make SingleOrDefault throw.
            string Resolution() => XDocument.Load(plcProject).Descendants().SingleOrDefault(e => e.Name.LocalName == "Resolution")?.Value;

            var (exitCode, log) = RunProgram(environment, sample, "-s", solution, "-o", Path.Combine(sample, "out"), "-l");

            Assert.True(exitCode == 0, log);
            // InstallLibrary files the library under company, title and version, here
            // Vortex.Library/AxisLib/1.2.0.0.
            Assert.True(File.Exists(Path.Combine(repository, "Vortex.Library", "AxisLib", "1.2.0.0", "AxisLib.library")), log);
            // AddPlaceholder writes the resolution as "Library, Version (Company)".
            Assert.Equal("AxisLib, 1.2.0.0 (Vortex.Library)", Resolution());
            // The connector's refs.tmp under _meta/echac must name the library.
            Assert.Contains("AxisLib", File.ReadAllText(Path.Combine(sample, "DemoConnector", "_meta", "echac", "refs.tmp")));

            // Referenced and cached: nothing changes.
            var installed = File.ReadAllText(plcProject);
            // A second run, with the reference and refs.tmp in place, must leave the .plcproj text
            // unchanged.
            log = RunProgram(environment, sample, "-s", solution, "-o", Path.Combine(sample, "out"), "-l").Output;
            Assert.Contains("Library 'AxisLib [1.2.0.0(Vortex.Library)]' is already referenced by the project 'Demo'", log);
            Assert.Equal(installed, File.ReadAllText(plcProject));

            // The same file in the repository is not installed again, but the reference is added.
            File.WriteAllText(plcProject, original);
            // With the reference removed again but the library file already in the repository, the
            // install is skipped as the same file while the reference is added back.
            log = RunProgram(environment, sample, "-s", solution, "-o", Path.Combine(sample, "out"), "-l").Output;
            Assert.Contains("Installation of the library 'AxisLib' into repository bypassed. (same file)", log);
            Assert.Equal("AxisLib, 1.2.0.0 (Vortex.Library)", Resolution());

            // A repository that is a file, not a folder, fails the run, and the library is not referenced.
            File.WriteAllText(plcProject, original);
            // The repository variable now names an existing file, so Directory.CreateDirectory in
            // the Repositories getter throws. The run exits non-zero, and the restored project
            // gains no resolution.
            environment["XAE_LIBRARY_REPOSITORY"] = Path.Combine(sample, "repository.txt");
            File.WriteAllText(environment["XAE_LIBRARY_REPOSITORY"], "");
            (exitCode, log) = RunProgram(environment, sample, "-s", solution, "-o", Path.Combine(sample, "out"), "-l");
            Assert.True(exitCode != 0, log);
            Assert.Null(Resolution());
        }

        /// <summary>
        /// Runs with -r for a sample copy, with sample/out as output and sample/repository as the
        /// System repository. Extra arguments follow -r.
        /// </summary>
        private static (int ExitCode, string Output) RunThroughAutomationInterface(string sample, params string[] args)
        {
            var solution = Path.Combine(sample, "Sample.sln");
            var environment = new Dictionary<string, string> { ["XAE_SOLUTION"] = solution, ["XAE_LIBRARY_REPOSITORY"] = Path.Combine(sample, "repository") };
            return RunProgram(environment, sample, new[] { "-s", solution, "-o", Path.Combine(sample, "out"), "-r" }.Concat(args).ToArray());
        }

        [Fact]
        public void AutomationInterfacePathLinksTheSourcesIntoTheConnectorOrWarnsWithoutOne()
        {
            var sample = CopySample();

            var (exitCode, log) = RunThroughAutomationInterface(sample);

            Assert.True(exitCode == 0, log);
            // Generated sources are linked into the connector under _generated\Demo, with
            // backslashes as the csproj stores them.
            var connector = XDocument.Load(Path.Combine(sample, "DemoConnector", "DemoConnector.csproj"));
            var links = connector.Descendants("Compile").Select(c => (string)c.Attribute("Link")).ToList();
            foreach (var type in new[] { "FB_Motor", "MAIN", "ST_Settings", "U_Raw", "E_Mode", "GVL_Demo", "DemoSignalR" })
            {
                Assert.True(File.Exists(Path.Combine(sample, "out", "Demo", "src", type + ".cs")), log);
                Assert.Contains($"_generated\\Demo\\{type}.cs", links);
            }
            Assert.True(File.Exists(Path.Combine(sample, "DemoConnector", "Properties", "Localizations.resx")));
            // The resx entry is an EmbeddedResource with Update, not Include.
            Assert.Contains(connector.Descendants("EmbeddedResource"), e => (string)e.Attribute("Update") == "Properties\\Localizations.resx");
            // Without -x, the .tmc's types are not inferred.
            Assert.False(Directory.Exists(Path.Combine(sample, "out", "Demo", "externals")));
            // Without -x the run must make no externals folder and add no externals links.
            Assert.DoesNotContain(links, l => l.Contains("externals"));

            // A second run drops the links to two sources that are gone, one after the other, and replaces the resx, once each.
            var connectorFile = Path.Combine(sample, "DemoConnector", "DemoConnector.csproj");
            // Two links to sources that do not exist are inserted side by side before the first
            // Compile element, so the next run must drop both in a row.
            File.WriteAllText(connectorFile, File.ReadAllText(connectorFile).Replace("<Compile ", "<Compile Include=\"..\\out\\Demo\\src\\Gone.cs\" Link=\"_generated\\Demo\\Gone.cs\" /><Compile Include=\"..\\out\\Demo\\src\\Gone2.cs\" Link=\"_generated\\Demo\\Gone2.cs\" /><Compile ", StringComparison.Ordinal));
            Assert.True(RunThroughAutomationInterface(sample).ExitCode == 0);
            connector = XDocument.Load(connectorFile);
            // The links after the rerun equal those of the first run: both stale links are gone
            // and nothing is duplicated.
            Assert.Equal(links, connector.Descendants("Compile").Select(c => (string)c.Attribute("Link")).ToList());
            // A single EmbeddedResource shows the resx entry was replaced, not added a second
            // time.
            Assert.Single(connector.Descendants("EmbeddedResource"));
            Assert.True(File.Exists(Path.Combine(sample, "DemoConnector", "Properties", "Localizations.resx")));

            // A PLC project whose connector is not in the solution still gets its sources.
            sample = CopySample();
            var solution = Path.Combine(sample, "Sample.sln");
            // Dropping every line that names DemoConnector takes the connector project out of the
            // solution file.
            File.WriteAllLines(solution, File.ReadAllLines(solution).Where(l => !l.Contains("DemoConnector")));

            (exitCode, log) = RunThroughAutomationInterface(sample);

            Assert.True(exitCode == 0, log);
            // The run warns but still succeeds and writes the PLC project's sources.
            Assert.Contains("Connector project 'DemoConnector' is not in the solution", log);
            Assert.True(File.Exists(Path.Combine(sample, "out", "Demo", "src", "FB_Motor.cs")));
        }

        [Fact]
        public void InferredTypesFromTheTmcAreWrittenAndLinkedUnderExternals()
        {
            var sample = CopySample();

            // -x also writes the types inferred from the PLC project's .tmc.
            var (exitCode, log) = RunThroughAutomationInterface(sample, "-x");

            Assert.True(exitCode == 0, log);
            // Inferred types are written under externals, in subfolders such as Axes.
            var externals = Path.Combine(sample, "out", "Demo", "externals", "Axes");
            Assert.Contains("public enum E_AxisState", File.ReadAllText(Path.Combine(externals, "E_AxisState.cs")));
            Assert.Contains("partial class ST_AxisInfo", File.ReadAllText(Path.Combine(externals, "ST_AxisInfo.cs")));
            // The sources declare E_Mode, so it stays theirs.
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(sample, "out", "Demo", "externals", "Demo")));
            var links = XDocument.Load(Path.Combine(sample, "DemoConnector", "DemoConnector.csproj")).Descendants("Compile").Select(c => (string)c.Attribute("Link")).ToList();
            // Inferred types are linked under _generated\externals, keeping their subfolder.
            Assert.Contains("_generated\\externals\\Axes\\E_AxisState.cs", links);
            Assert.Contains("_generated\\externals\\Axes\\ST_AxisInfo.cs", links);

            // A module description that is not there is named in the warning.
            File.Delete(Path.Combine(sample, "Sample", "Demo", "Demo.tmc"));
            (exitCode, log) = RunThroughAutomationInterface(sample, "-x");
            Assert.True(exitCode == 0, log);
            // The warning holds the full path of the missing .tmc, and the run still exits with 0.
            Assert.Contains("Unable to retrieve 'tmc' file '" + Path.Combine(sample, "Sample", "Demo", "Demo.tmc") + "'", log);
        }

        [Fact]
        public void AutomationInterfacePathUpdatesVersionsPublishesInstallsBuildsAndCloses()
        {
            var sample = CopySample();
            var connector = Path.Combine(sample, "DemoConnector");
            var plcProject = Path.Combine(sample, "Sample", "Demo", "Demo.plcproj");
            // Sets the connector's InformationalVersion to 2.3.4, so that -i has a version to copy
            // into the PLC project.
            File.WriteAllText(Path.Combine(connector, "DemoConnector.csproj"), File.ReadAllText(Path.Combine(connector, "DemoConnector.csproj")).Replace("<InformationalVersion>1.0.0<", "<InformationalVersion>2.3.4<"));

            var log = RunThroughAutomationInterface(sample, "-i").Output;
            // A three-part version gets 0 as its fourth part: 2.3.4 becomes 2.3.4.0.
            Assert.True(XDocument.Load(plcProject).Descendants().Single(e => e.Name.LocalName == "ProjectVersion").Value == "2.3.4.0", log);
            // A pre-release takes its fourth part from its second label, else 0.
            foreach (var (from, to, expected) in new[] { ("2.3.4", "2.3.5-beta.6", "2.3.5.6"), ("2.3.5-beta.6", "2.3.6-beta", "2.3.6.0") })
            {
                File.WriteAllText(Path.Combine(connector, "DemoConnector.csproj"), File.ReadAllText(Path.Combine(connector, "DemoConnector.csproj")).Replace(">" + from + "<", ">" + to + "<"));
                log = RunThroughAutomationInterface(sample, "-i").Output;
                Assert.True(XDocument.Load(plcProject).Descendants().Single(e => e.Name.LocalName == "ProjectVersion").Value == expected, log);
            }

            // The libraries go to the Release output and are copied to the active configuration's, as a build left it.
            Directory.CreateDirectory(Path.Combine(connector, "bin", "Debug"));
            // The Debug output folder is made first, so that the libraries published to Release
            // have a Debug folder to be copied to.
            log = RunThroughAutomationInterface(sample, "-p").Output;
            foreach (var file in new[] { "Demo.library", "Demo.compiled-library" })
            {
                Assert.True(File.Exists(Path.Combine(connector, "bin", "Release", file)), log);
                Assert.True(File.Exists(Path.Combine(connector, "bin", "Debug", file)), log);
            }

            // The library beside the referenced assembly, at the version of the assembly that marks itself its counterpart.
            log = RunThroughAutomationInterface(sample, "-l").Output;
            // With -r the reference metadata is read from the referenced assembly's dll.
            Assert.Contains("Loading reference meta file from dll", log);
            Assert.True(File.Exists(Path.Combine(sample, "repository", "Vortex.Library", "AxisLib", "1.2.0.0", "AxisLib.library")), log);
            Assert.Equal("AxisLib, 1.2.0.0 (Vortex.Library)", XDocument.Load(plcProject).Descendants().Single(e => e.Name.LocalName == "Resolution").Value);
            var installed = File.ReadAllText(plcProject);
            // As on the plain path, a second -l run must leave the .plcproj unchanged.
            log = RunThroughAutomationInterface(sample, "-l").Output;
            Assert.Contains("Library 'AxisLib [1.2.0.0(Vortex.Library)]' is already referenced by the project 'Demo'", log);
            Assert.Equal(installed, File.ReadAllText(plcProject));

            // -b asks the shell to build the connector in the Debug configuration, and -q closes
            // the shell; both log lines come from the shell.
            log = RunThroughAutomationInterface(sample, "-b", "-q").Output;
            Assert.Contains("XAE shell: build of project 'DemoConnector\\DemoConnector.csproj' in configuration 'Debug' requested.", log);
            Assert.Contains("XAE shell: closed", log);
        }

        [Fact]
        public void MissingRequiredSolutionExitsWith4AndTheParsersMessage()
        {
            // No single .sln in the parent folder, so -s is required.
            var folder = Directory.CreateTempSubdirectory("cli").CreateSubdirectory("vortex").FullName;

            // Runs in an empty vortex folder inside a new temporary folder, with no arguments at
            // all.
            var (exitCode, output) = RunProgram(folder);

            // A failed argument parse exits with 4 and prints the parser's message.
            Assert.Equal(4, exitCode);
            Assert.Contains("'-s|--solution' is required", output);
        }

        [Fact]
        public void ConfigFileAndVerbosityReachTheRunAndAFailingLoadExitsWith707()
        {
            var folder = Directory.CreateTempSubdirectory("cli").FullName;
            var config = Path.Combine(folder, "settings.json");
            // The config file turns on UpdateControllerVersionInfo.
            File.WriteAllText(config, "{ \"UpdateControllerVersionInfo\": true }");
            // Missing.sln does not exist, so loading the solution fails.
            var missing = Path.Combine(folder, "Missing.sln");

            // Without the file's setting, the default mode swallows the failed load.
            Assert.Equal(0, RunProgram(folder, "-s", missing).ExitCode);

            // The OS keeps the low byte of the code.
            var (exitCode, output) = RunProgram(folder, "-c", config, "-s", missing);
            // 707 does not fit in a byte, so the expected code is 707 & 0xFF, which is 195.
            Assert.Equal(707 & 0xFF, exitCode);
            // The information lines, Builder version among them, are in the log by default.
            Assert.Contains("Builder version", output);

            // -v Warning drops the information lines.
            (exitCode, output) = RunProgram(folder, "-c", config, "-s", missing, "-v", "Warning");
            // -v Warning keeps the exit code but removes the Builder version line.
            Assert.Equal(707 & 0xFF, exitCode);
            Assert.DoesNotContain("Builder version", output);
        }
    }

    /// <summary>
    /// Tests in this collection run one at a time, since they set static compiler state such as the
    /// loaded solution and VsInstance.DoRequireOpenSolution.
    /// </summary>
    [CollectionDefinition("Solution of the run", DisableParallelization = true)]
    public class SolutionOfTheRun
    {
    }

    /// <summary>
    /// In the test's own process, where the compiler's solution is loaded once; no shell runs, so
    /// the test turns off the open solution requirement after the load.
    /// </summary>
    [Collection("Solution of the run")]
    public class ExtensionRunnerTests
    {
        [Fact]
        public void RunCompilesTheFolderSolutionAndVersionInfoUpdatesThePlcProject()
        {
            var sample = CommandLineTests.CopySample();
            var connector = Path.Combine(sample, "DemoConnector", "DemoConnector.csproj");
            // Gives the connector version 2.3.4, for ControllerLibrariesVersionInfo to copy later.
            File.WriteAllText(connector, File.ReadAllText(connector).Replace("<InformationalVersion>1.0.0<", "<InformationalVersion>2.3.4<"));
            // Loads the sample solution into the compiler's adapters; the runner and the version
            // update below both work on this loaded solution.
            Adapters.GetSolution(Path.Combine(sample, "Sample.sln"));
            VsInstance.DoRequireOpenSolution = false;

            // The runner is given sample/vortex and writes its sources under sample/vortex/out,
            // with copies in the connector's out/_generated.
            new ExtensionRunner().Run(Path.Combine(sample, "vortex"));

            var generated = Path.Combine(sample, "DemoConnector", "out", "_generated");
            foreach (var type in new[] { "FB_Motor", "MAIN", "ST_Settings", "U_Raw", "E_Mode", "GVL_Demo", "DemoSignalR" })
            {
                var file = Directory.EnumerateFiles(Path.Combine(sample, "vortex", "out"), type + ".cs", SearchOption.AllDirectories).Single();
                // Each source is in namespace Demo, the name of the sample's PLC project.
                Assert.Contains("namespace Demo", File.ReadAllText(file));
                Assert.True(File.Exists(Path.Combine(generated, type + ".cs")));
            }
            Assert.True(File.Exists(Path.Combine(sample, "DemoConnector", "Properties", "Localizations.resx")));

            // Copies the connector's 2.3.4 into the PLC project, with 0 as its fourth part.
            new ExtensionRunner().ControllerLibrariesVersionInfo();

            var plcProject = XDocument.Load(Path.Combine(sample, "Sample", "Demo", "Demo.plcproj"));
            Assert.Equal("2.3.4.0", plcProject.Descendants().Single(e => e.Name.LocalName == "ProjectVersion").Value);
        }
    }
}
