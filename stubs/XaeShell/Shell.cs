// Stand-in for the XAE shell (Visual Studio with TwinCAT) that has one solution open: its DTE2 with
// the solution, its projects (from the .sln) and their items (from the files on disk), the
// solution's active build configuration, and the English command names. It does not build: asked
// to build a project, it says so. Not the maker's shell: only the members the compiler calls,
// written from its callers. ROTAccess (stubs/ComRuntime) registers it for the solution named by
// XAE_SOLUTION.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;

namespace XaeShell
{
    public static class Shell
    {
        /// <summary>The environment variable naming the solution the shell has open.</summary>
        public const string SolutionVariable = "XAE_SOLUTION";

        // Project("{type}") = "Name", "relative\path.ext", "{guid}"
        private static readonly Regex SolutionProjectLine = new Regex("^Project\\(\"\\{([^}]*)\\}\"\\)\\s*=\\s*\"[^\"]*\"\\s*,\\s*\"([^\"]*)\"\\s*,\\s*\"\\{([^}]*)\\}\"", RegexOptions.Multiline);

        // The solution configurations ("Debug|Any CPU = Debug|Any CPU"); the first is the active one.
        private static readonly Regex SolutionConfigurationLine = new Regex("^\\s*([^=\\r\\n]+?)\\s*=\\s*\\1\\s*$", RegexOptions.Multiline);

        // Solution folders are listed like projects but name no file.
        private const string SolutionFolderType = "2150E333-8FDC-42A3-9474-1A3956D46DE8";

        private static readonly XNamespace MsBuild = "http://schemas.microsoft.com/developer/msbuild/2003";

        /// <summary>The shell with the solution file open; onQuit runs when it closes.</summary>
        public static DTE2 Open(string solutionFile, Action onQuit)
        {
            var solution = CreateSolution(Path.GetFullPath(solutionFile));
            var commands = ShellObject.Create<Commands>(new Dictionary<string, Func<object[], object>>
            {
                // The English shell: a command's localized name is its name.
                ["Item"] = a => ShellObject.Create<Command>(new Dictionary<string, Func<object[], object>>
                {
                    ["get_LocalizedName"] = _ => (string)a[0],
                }),
            });

            return ShellObject.Create<DTE2>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Solution"] = _ => solution,
                ["get_Commands"] = _ => commands,
                ["Quit"] = _ =>
                {
                    Console.WriteLine($"XAE shell: closed, with solution '{solution.FileName}'.");
                    onQuit();
                    return null;
                },
            });
        }

        private static Solution CreateSolution(string solutionFile)
        {
            var directory = Path.GetDirectoryName(solutionFile);
            var text = File.ReadAllText(solutionFile);
            var active = SolutionConfigurationLine.Match(text).Groups[1].Value;
            var contexts = new List<object>();
            var projects = new List<Project>();
            foreach (Match m in SolutionProjectLine.Matches(text))
            {
                if (string.Equals(m.Groups[1].Value, SolutionFolderType, StringComparison.OrdinalIgnoreCase))
                    continue;

                // {guid}.Debug|Any CPU.ActiveCfg = Debug|Any CPU: the project's configuration in the active one.
                var configuration = Regex.Match(text, Regex.Escape("{" + m.Groups[3].Value + "}." + active + ".ActiveCfg") + "\\s*=\\s*([^|\\r\\n]*)\\|([^\\r\\n]*)", RegexOptions.IgnoreCase);
                var configurationName = configuration.Success ? configuration.Groups[1].Value : active.Split('|')[0];
                if (configuration.Success)
                {
                    contexts.Add(ShellObject.Create<SolutionContext>(new Dictionary<string, Func<object[], object>>
                    {
                        ["get_ProjectName"] = _ => m.Groups[2].Value,
                        ["get_ConfigurationName"] = _ => configurationName,
                        ["set_ConfigurationName"] = a => configurationName = (string)a[0],
                        ["get_PlatformName"] = _ => configuration.Groups[2].Value.Trim(),
                    }));
                }
                projects.Add(CreateProject(Path.GetFullPath(Path.Combine(directory, ToLocalPath(m.Groups[2].Value))), m.Groups[2].Value, () => configurationName));
            }

            var activeConfiguration = ShellObject.Create<SolutionConfiguration>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Name"] = _ => active.Split('|')[0],
                ["get_SolutionContexts"] = _ => CreateCollection<SolutionContexts>(contexts),
            });
            var solutionBuild = ShellObject.Create<SolutionBuild>(new Dictionary<string, Func<object[], object>>
            {
                ["get_ActiveConfiguration"] = _ => activeConfiguration,
                ["BuildProject"] = a =>
                {
                    Console.WriteLine($"XAE shell: build of project '{a[1]}' in configuration '{a[0]}' requested.");
                    return null;
                },
            });

            return ShellObject.Create<Solution>(new Dictionary<string, Func<object[], object>>
            {
                ["get_FileName"] = _ => solutionFile,
                ["get_Projects"] = _ => CreateCollection<Projects>(projects),
                ["get_SolutionBuild"] = _ => solutionBuild,
            });
        }

        /// <summary>
        /// An XAE project (.tsproj) holds its system manager and nests its PLC projects; a PLC
        /// project's object is its IEC project node; any other project is a .NET project.
        /// </summary>
        private static Project CreateProject(string projectFile, string uniqueName, Func<string> configuration = null, IecProject plcProject = null)
        {
            object projectObject;
            Func<IEnumerable<ProjectItem>> items;

            switch (Path.GetExtension(projectFile))
            {
                case ".tsproj":
                {
                    var manager = new SystemManager(projectFile);
                    projectObject = manager;
                    var plcProjects = manager.PlcProjects.Select(p => CreateProjectItem(CreateProject(p.ProjectFile, null, null, p))).ToList();
                    items = () => plcProjects;
                    break;
                }

                case ".plcproj":
                {
                    projectObject = plcProject;
                    items = () => PlcObjectFiles(projectFile).Select(f => CreateProjectItem(null));
                    break;
                }

                default:
                    return DotNetProject.Create(projectFile, uniqueName, configuration);
            }

            var project = ShellObject.Create<Project>(new Dictionary<string, Func<object[], object>>
            {
                ["get_FullName"] = _ => projectFile,
                ["get_Object"] = _ => projectObject,
                ["get_ProjectItems"] = _ => CreateCollection<ProjectItems>(items().ToList()),
                ["Save"] = _ =>
                {
                    (projectObject as SystemManager)?.Save();
                    return null;
                },
            });
            if (projectObject is SystemManager systemManager)
                systemManager.VsProject = project;
            return project;
        }

        private static ProjectItem CreateProjectItem(Project subProject)
        {
            return ShellObject.Create<ProjectItem>(new Dictionary<string, Func<object[], object>>
            {
                ["get_SubProject"] = _ => subProject,
            });
        }

        /// <summary>A shell collection: Count, Item by its 1-based index, foreach; and the members given.</summary>
        internal static T CreateCollection<T>(IList<object> elements, Dictionary<string, Func<object[], object>> members = null) where T : class
        {
            members ??= new Dictionary<string, Func<object[], object>>();
            members.TryAdd("Item", a => elements[(int)a[0] - 1]);
            members["get_Count"] = _ => elements.Count;
            members["GetEnumerator"] = _ => elements.GetEnumerator();
            return ShellObject.Create<T>(members);
        }

        private static T CreateCollection<T>(IEnumerable<Project> elements) where T : class => CreateCollection<T>(elements.Cast<object>().ToList());

        private static T CreateCollection<T>(IEnumerable<ProjectItem> elements) where T : class => CreateCollection<T>(elements.Cast<object>().ToList());

        /// <summary>The files a PLC project compiles (its POUs, DUTs and GVLs), as full paths.</summary>
        internal static IEnumerable<string> PlcObjectFiles(string plcProjectFile)
        {
            return XDocument.Load(plcProjectFile).Root.Elements(MsBuild + "ItemGroup").Elements(MsBuild + "Compile")
                            .Select(c => Path.Combine(Path.GetDirectoryName(plcProjectFile), ToLocalPath(c.Attribute("Include").Value)))
                            .ToList();
        }

        /// <summary>Solution and project files separate folders with '\'.</summary>
        internal static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
