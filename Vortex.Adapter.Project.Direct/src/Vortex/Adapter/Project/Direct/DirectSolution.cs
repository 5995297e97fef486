/*
 * Represents a solution opened from a path and finds the PLC projects in it. The constructor
 * records the path, keeps SolutionPath only for .sln or .slnf files and gathers the listed project
 * files, and Create also publishes the instance through the static Get. InternalPlcProjects lazily
 * turns each found .plcproj into a PlcProject. Paths come from the XAE projects in the solution
 * or, when none are listed, from a recursive directory search. PlcProjectsList then lazily orders
 * the projects that have a Twin so each one's referenced projects come ahead of it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TCatSysManagerLib;

namespace Vortex.Adapter.Project.Direct
{
    public partial class DirectSolution : ISolution
    {
        /// <summary>
        /// Set only by Create, so it holds the most recently created solution and stays null until
        /// Create runs.
        /// </summary>
        public static DirectSolution Get { get; private set; }
        /// <summary>
        /// Null until PlcProjectsList is first read; after that it caches the ordered list.
        /// </summary>
        private List<IPlcProject> buildOrderedProjects;
        private IEnumerable<PlcProject> _internalProjects;

        private DirectSolution(string solutionPath)
        {
            SourceRootFileInfo = new FileInfo(solutionPath);
            // Any other extension, such as a directory or a .tsproj path, leaves SolutionPath
            // empty.
            SolutionPath = SourceRootFileInfo.Extension == ".sln" || SourceRootFileInfo.Extension == ".slnf" ? SourceRootFileInfo.FullName : string.Empty;

            // The property is static, so each new instance overwrites the value seen by all
            // others.
            SharedSolutionFile = GetSolutionFromFilteredSolution(SourceRootFileInfo);
            // An empty list makes GetPlcProjects and GetConnectorProject fall back to searching
            // the source path's directory.
            SolutionProjects = GetProjectsFromSolution(SourceRootFileInfo).Select(p => { return new FileInfo(p); }).ToList();
        }

        public static DirectSolution Create(string solutionPath)
        {
            var me = new DirectSolution(solutionPath);
            Get = me;
            return me;
        }
        public IEnumerable<FileInfo> SolutionProjects { get; private set; }

        public static string SharedSolutionFile { get; private set; }

        public string SolutionPath { get; }

        public FileInfo SourceRootFileInfo { get; }

        /// <summary>
        /// Projects without a Twin are left out. Each project's references go in first, then the
        /// project, and Distinct keeps only the first occurrence. Example: A references B's
        /// connector; visiting A gives [B, A], visiting B appends B to give [B, A, B], and Distinct
        /// reduces it to [B, A].
        /// </summary>
        private void OrderProjectByDependency()
        {
            buildOrderedProjects = new List<IPlcProject>();
            foreach (var proj in InternalPlcProjects)
            {
                if (proj.Twin != null)
                {
                    AddOrderedReferences(proj.Twin.References, proj);
                    buildOrderedProjects.Add(proj);
                }
            }
            buildOrderedProjects = buildOrderedProjects.Distinct().ToList();
        }

        /// <summary>
        /// Only ProjectReference entries count. A referenced project goes just before proj when
        /// proj is already listed, otherwise it is appended. Nested references are walked with the
        /// same proj, even when the connector name matches no PLC project.
        /// </summary>
        private void AddOrderedReferences(IEnumerable<TwinProject.IReference> references, PlcProject proj)
        {
            if (references != null)
            {
                foreach (var reference in references)
                {
                    if (reference is TwinProject.ProjectReference projectReference)
                    {
                        string connectorProjectName = projectReference.ProjectFileInfo.Name;
                        string searchToken = "Connector.csproj";
                        // Strips the connector suffix to get the PLC project name, e.g.
                        // "MotionConnector.csproj" becomes "Motion"; names without the suffix are
                        // used whole.
                        string plcProjectName = connectorProjectName.EndsWith(searchToken) ? connectorProjectName.Substring(0, connectorProjectName.Length - searchToken.Length) : connectorProjectName;

                        var plcProj = InternalPlcProjects.Where(p => p.Name == plcProjectName).FirstOrDefault();
                        if (plcProj != null && plcProj.Twin != null)
                        {
                            int pPosn = buildOrderedProjects.IndexOf(proj);
                            if (pPosn > -1)
                            {
                                buildOrderedProjects.Insert(pPosn, plcProj);
                            }
                            else
                            {
                                buildOrderedProjects.Add(plcProj);
                            }
                        }
                        AddOrderedReferences(projectReference.References, proj);
                    }
                }
            }
        }

        public IEnumerable<IPlcProject> PlcProjectsList
        {
            get
            {
                
                if (buildOrderedProjects == null)
                {
                    OrderProjectByDependency();
                }
                return buildOrderedProjects;
            }
        }

        /// <summary>
        /// With listed solution projects, paths come from the XAE projects; otherwise every
        /// *.plcproj below the source path's directory is returned.
        /// </summary>
        internal IEnumerable<string> GetPlcProjects()
        {
            if (SolutionProjects.Count() != 0)
            {
                return GetPlcProjectsFromXaeProjects();
            }
            else
            {
                return Directory.EnumerateFiles(SourceRootFileInfo.DirectoryName, "*.plcproj", SearchOption.AllDirectories);
            }
        }

        internal string GetConnectorProject(string twinProjectName)
        {
            if (SolutionProjects.Count() != 0)
            {
                // Matches the bare name or the name with the "Talrivo." prefix; returns null when
                // neither exists.
                return SolutionProjects.Where(p => p.Name == twinProjectName || p.Name == $"Talrivo.{twinProjectName}").Select(fa => fa.FullName).FirstOrDefault();
            }
            else
            {
                // The project name is used as the file search pattern; the first match wins, or
                // null when nothing matches.
                return Directory.EnumerateFiles(SourceRootFileInfo.DirectoryName, twinProjectName, SearchOption.AllDirectories).FirstOrDefault();
            }
        }

        /// <summary>
        /// For every Plc entry of each .tsproj or .tspproj, it uses PrjFilePath when set, otherwise
        /// the path resolved from the detached file, combined with the XAE project's directory.
        /// </summary>
        private IEnumerable<string> GetPlcProjectsFromXaeProjects()
        {
            var collectedPLCProjects = new List<string>();

            foreach (var tcProjectFile in SolutionProjects.Where(p => p.FullName.EndsWith(".tsproj") || p.FullName.EndsWith(".tspproj")))
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(tcProjectFile.FullName))
                    {
                        var tcSmProject = new System.Xml.Serialization.XmlSerializer(typeof(Tc3Xml.TcSmProject)).Deserialize(sr) as Tc3Xml.TcSmProject;

                        var plc = tcSmProject.Project.Plc;

                        // Select is deferred and runs inside AddRange, still within the try, so a
                        // failure from GetDetachedPlcProject is rewrapped as well.
                        var plcProjectPaths = plc.Select(p => string.IsNullOrEmpty(p.PrjFilePath) ? GetDetachedPlcProject(tcProjectFile.FullName, p) : ToLocalPath(p.PrjFilePath));

                        collectedPLCProjects.AddRange(plcProjectPaths.Select(prj => Path.Combine(tcProjectFile.DirectoryName, prj)));
                    }
                }
                catch (Exception)
                {
                    // Any read or deserialization failure becomes a plain Exception naming the
                    // project file.
                    throw new Exception($"Unable to retrieve xae project '{tcProjectFile}'");
                }
            }

            return collectedPLCProjects;
        }

        /// <summary>
        /// Reads the file named by plcProj.File under _Config/PLC beside the XAE project. It
        /// resolves the first Project element's PrjFilePath against that file's directory into a
        /// full path, or returns null when there is no Project element.
        /// </summary>
        private string GetDetachedPlcProject(string tcProjectFile, Tc3Xml.TcSmProjectProjectProject plcProj)
        {
            try
            {
                var projectFileInfo = new FileInfo(tcProjectFile);
                var detachedTcPlcFile = new FileInfo(Path.Combine(projectFileInfo.DirectoryName, "_Config", "PLC", ToLocalPath(plcProj.File)));
                var projRoot = System.Xml.Linq.XDocument.Load(detachedTcPlcFile.FullName).Root;

                var projElement = projRoot.Descendants(System.Xml.Linq.XName.Get("Project")).FirstOrDefault();

                if (projElement != null)
                {
                    return Path.GetFullPath(Path.Combine(detachedTcPlcFile.DirectoryName, ToLocalPath(projElement.Attribute(System.Xml.Linq.XName.Get("PrjFilePath")).Value)));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw new Exception($"Unable to retrieve one of the independent plc project from '{tcProjectFile}'");
            }
        }

        /// <summary>
        /// Built once and materialized with ToList. The catch rethrows unchanged, so on failure the
        /// cache stays null and the next read tries again.
        /// </summary>
        public IEnumerable<PlcProject> InternalPlcProjects
        {
            get
            {
                if (_internalProjects == null)
                {
                    try
                    {
                        _internalProjects = GetPlcProjects().Select(p => ProjectSource.Create(p).RetrieveSource().CreatePlcProject(this)).ToList();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                return _internalProjects;
            }
        }

        public void BuildConnectorProjects()
        {
        }

        public void CloseSolution()
        {
        }

        public void CompileLibraries()
        {
        }

        /// <summary>
        /// (version, library name, company) of each project with a connector: the connector's
        /// assembly version and the project's company.
        /// </summary>
        public IEnumerable<Tuple<string, string, string>> GetLibrariesVersionInfoForLateUpdate()
        {
            // Reading PlcProjectsList triggers the ordering. The cast holds because that list is
            // filled from InternalPlcProjects.
            return PlcProjectsList.Cast<PlcProject>()
                .Select(p => new Tuple<string, string, string>(p.Twin.GetAssemblyVersion(), p.Name, (p.Source as ProjectSource).GetPlcCompanyInfo()))
                .ToList();
        }

        /// <summary>
        /// Each tuple is matched to a project by its name in Item2; First throws
        /// InvalidOperationException when no project has that name.
        /// </summary>
        public void UpdateLibraryVersionInfo(IEnumerable<Tuple<string, string, string>> controllerlibraries)
        {
            foreach (var library in controllerlibraries)
            {
                (InternalPlcProjects.First(p => p.Name == library.Item2).Source as ProjectSource).UpdateLibraryInfo(library.Item1, library.Item2, library.Item3);
            }
        }
    }
}
