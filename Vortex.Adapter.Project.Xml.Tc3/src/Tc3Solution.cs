using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using EnvDTE;
using EnvDTE80;
using TCatSysManagerLib;
using Vortex.Adapter.Project.Direct;
using Vortex.Adapter.Project.Direct.Tc3Xml;
using Vortex.Adapter.Project.Xml.Dtos;

namespace Vortex.Adapter.Project.Xml.Tc3
{
    /// <summary>
    /// The solution as the shell that has it open gives it: a PLC project for each child of every
    /// system manager's "TIPC" node, its files read into a TcPlcProject.
    /// </summary>
    public class Tc3Solution : ISolution
    {
        private List<Tc3PlcProject> _plcProjects;

        private Tc3Solution(string solutionPath)
        {
            SolutionPath = new FileInfo(solutionPath).FullName;
            DTE = AttachToShell(SolutionPath);
        }

        public static Tc3Solution Create(string solutionPath)
        {
            return new Tc3Solution(solutionPath);
        }

        public string SolutionPath { get; }

        public DTE2 DTE { get; }

        /// <summary>
        /// Polls the running shells every 2 seconds, with no timeout, until one has the solution
        /// open; paths are compared case-insensitively.
        /// </summary>
        private static DTE2 AttachToShell(string solutionPath)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();

            DTE2 dte = null;
            while (dte == null)
            {
                dte = ROTAccess.GetRunningDTETable().Where((p) => p.Key.SolutionPath.ToUpperInvariant() == solutionPath.ToUpperInvariant()).FirstOrDefault().Value;

                if (dte != null)
                    break;

                Reporter.Instance.Logger.Information("Waiting for solution '" + solutionPath + "' to be opened...");
                System.Threading.Thread.Sleep(2000);
            }
            return dte;
        }

        /// <summary>
        /// Read once, in the order the system managers list them.
        /// </summary>
        public IEnumerable<IPlcProject> PlcProjectsList
        {
            get
            {
                if (_plcProjects == null)
                {
                    _plcProjects = new List<Tc3PlcProject>();
                    foreach (var xaeProject in SolutionProjects().Where(p => ObjectOf(p) is ITcSysManager))
                    {
                        var plcConfiguration = (ObjectOf(xaeProject) as ITcSysManager).LookupTreeItem("TIPC");
                        foreach (ITcSmTreeItem7 plcItem in plcConfiguration)
                        {
                            _plcProjects.Add(new Tc3PlcProject(this, plcItem, ReadPlcProject(xaeProject.FullName, plcItem.Name)));
                            Reporter.Instance.Logger.Information("Plc project '" + plcItem.Name + "' retrieved from '" + xaeProject.FullName + "'.");
                        }
                    }
                }
                return _plcProjects;
            }
        }

        /// <summary>
        /// The project's entry in the XAE project file gives its .plcproj and .tmc relative to that
        /// file's folder; an independent project names its _Config\PLC file instead, whose Project
        /// element gives them relative to itself.
        /// </summary>
        private static TcPlcProject ReadPlcProject(string xaeProjectFile, string plcProjectName)
        {
            TcSmProject xaeProject;
            using (var reader = new StreamReader(xaeProjectFile))
            {
                xaeProject = new XmlSerializer(typeof(TcSmProject)).Deserialize(reader) as TcSmProject;
            }
            var entry = xaeProject.Project.Plc.First(p => p.Name == plcProjectName);
            var folder = Path.GetDirectoryName(xaeProjectFile);
            var projectPath = entry.PrjFilePath;
            var tmcFilePath = entry.TmcFilePath;
            if (string.IsNullOrEmpty(projectPath))
            {
                var detachedFile = Path.Combine(folder, "_Config", "PLC", DirectSolution.ToLocalPath(entry.File));
                var projElement = XDocument.Load(detachedFile).Root.Descendants(XName.Get("Project")).First();
                folder = Path.GetDirectoryName(detachedFile);
                projectPath = projElement.Attribute(XName.Get("PrjFilePath")).Value;
                tmcFilePath = projElement.Attribute(XName.Get("TmcFilePath"))?.Value;
            }
            return TcPlcProject.Load(Path.GetFullPath(Path.Combine(folder, DirectSolution.ToLocalPath(projectPath))),
                string.IsNullOrEmpty(tmcFilePath) ? null : Path.GetFullPath(Path.Combine(folder, DirectSolution.ToLocalPath(tmcFilePath))));
        }

        /// <summary>
        /// Every project of the solution, those in solution folders and nested ones included. DTE
        /// collections are 1-based.
        /// </summary>
        private IEnumerable<EnvDTE.Project> SolutionProjects()
        {
            var result = new List<EnvDTE.Project>();
            for (int i = 1; i <= DTE.Solution.Projects.Count; i++)
            {
                AddWithSubProjects(DTE.Solution.Projects.Item(i), result);
            }
            return result;
        }

        private static void AddWithSubProjects(EnvDTE.Project project, List<EnvDTE.Project> result)
        {
            if (project == null) return;
            result.Add(project);
            if (project.ProjectItems == null) return;
            for (int i = 1; i <= project.ProjectItems.Count; i++)
            {
                AddWithSubProjects(project.ProjectItems.Item(i).SubProject, result);
            }
        }

        /// <summary>
        /// A project whose Object cannot be read has none.
        /// </summary>
        private static object ObjectOf(EnvDTE.Project project)
        {
            try { return project.Object; }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// The solution's .NET projects (the connector projects among them).
        /// </summary>
        public IEnumerable<EnvDTE.Project> SolutionDotNetProjects()
        {
            return SolutionProjects().Where(p => ObjectOf(p) is VSLangProj.VSProject).ToList();
        }

        /// <summary>
        /// Sets the configuration the active solution configuration builds the project in, given
        /// as "Name|Platform" (a project context's platform cannot be set, so only the name is
        /// used), and returns the one it had in the same form, to be set back.
        /// </summary>
        public string SetBuildConfiguration(string configuration, string projectUniqueName)
        {
            foreach (SolutionContext context in DTE.Solution.SolutionBuild.ActiveConfiguration.SolutionContexts)
            {
                if (context.ProjectName == projectUniqueName)
                {
                    var previous = context.ConfigurationName + "|" + context.PlatformName;
                    context.ConfigurationName = configuration.Split('|')[0];
                    return previous;
                }
            }
            return configuration;
        }

        /// <summary>
        /// Closes the shell.
        /// </summary>
        public void CloseSolution()
        {
            DTE.Quit();
        }

        public void UpdateLibraryVersionInfo(IEnumerable<Tuple<string, string, string>> controllerlibraries)
        {
            foreach (var library in controllerlibraries)
            {
                Tc3PlcProject.UpdateControllerLibraryVersionInfo(library);
            }
        }

        public void CompileLibraries()
        {
            foreach (Tc3PlcProject project in PlcProjectsList)
            {
                project.GenerateControllerLibraryFromProject();
            }
        }

        public void BuildConnectorProjects()
        {
            foreach (Tc3PlcProject project in PlcProjectsList)
            {
                project.BuildOutputProject();
            }
        }

        /// <summary>
        /// (name, connector assembly version, project file) of each project.
        /// </summary>
        public IEnumerable<Tuple<string, string, string>> GetLibrariesVersionInfoForLateUpdate()
        {
            return PlcProjectsList.Cast<Tc3PlcProject>().Select(p => p.GetLibraryVersionInfoForLateUpdate()).ToList();
        }
    }
}
