/*
 * Finds the connector .csproj that belongs to a PLC project and loads it as XML. It walks the
 * project's package and project references into one flattened, de-duplicated list of IReference
 * objects, following NuGet package dependencies and referenced .csproj files. It also copies
 * generated sources and library metadata into the connector project's folders, and writes a
 * Localizations.resx that it registers in the .csproj. Finally, it turns the collected references
 * into ControllerLibrary entries by probing their folders for .library/.compiled-library files and
 * .info files. Create only stores the PLC project, so RetrieveProject must run before any member
 * that needs ProjectFileInfo, ProjectDocument or the destination directories.
 */
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;
using System.IO;
using System.Xml.XPath;
using NuGet.Configuration;
using NuGet.Frameworks;
using Vortex.Adapter.Project;
using Serilog;
using System.Diagnostics.CodeAnalysis;

namespace Vortex.Adapter.Project.Direct
{
    /// <summary>
    /// Instances come only from Create, and the file-backed state is filled in later by
    /// RetrieveProject.
    /// </summary>
    public class TwinProject
    {
        /// <summary>
        /// Cache for RetrieveReferences: it is null until the first call and is kept afterwards,
        /// even when that call failed part way.
        /// </summary>
        private IList<ControllerLibrary> _references;
        public PlcProject PlcProject { get; }
        /// <summary>
        /// In-memory copy of the connector .csproj. AddCustomToolToResourceFile edits it and writes
        /// the whole document back to disk.
        /// </summary>
        public XDocument ProjectDocument { get; private set; }
        /// <summary>
        /// Starts as an empty list, so callers see no references until LoadReferences has run.
        /// </summary>
        public IEnumerable<IReference> References { get; private set; } = new List<IReference>();
        
        private TwinProject(PlcProject plcProject)
        {
            PlcProject = plcProject;
        }
        /// <summary>
        /// Does no file access; call RetrieveProject on the result before using any path or
        /// document member.
        /// </summary>
        public static TwinProject Create(PlcProject plcProject)
        {
            return new TwinProject(plcProject);
        }

        // Local Source folder path. This path point to the project ext folder containing the source plus the source code files.
        public string SourceDestinationDir { get; private set; }

        // Local Properties folder path.
        public string PropertiesDestinationDir { get; private set; }

        // Local Source folder path. This path point to the project ext folder containing the source plus the library folder.
        public string MetaLibDestinationDir { get; private set; }

        // File info representing the '".proj". file
        public FileInfo ProjectFileInfo { get; private set; }

        /// <summary>
        /// Returns null when the solution has no matching connector project, and leaves every path
        /// property unset in that case. Otherwise it fills the paths, ensures Properties exists,
        /// loads the .csproj and its reference tree, and returns the same instance.
        /// </summary>
        public TwinProject RetrieveProject()
        {
            // The connector project is looked up by name, e.g. a source named "Foo" gives
            // "FooConnector.csproj".
            string twinProjFilePath = GetTwinProjectFilePath();
            if (twinProjFilePath != null)
            {
                ProjectFileInfo = new FileInfo(twinProjFilePath);

                // .\out\_generated
                SourceDestinationDir = Path.Combine(ProjectFileInfo.Directory.FullName, "out", "_generated");

                // .\Properties
                PropertiesDestinationDir = Path.Combine(ProjectFileInfo.Directory.FullName, "Properties");

                // Properties is created here because GenerateLocalization copies into it without
                // checking. out\_generated and out\_meta are created later, only when something is
                // copied there.
                if (!Directory.Exists(PropertiesDestinationDir))
                {
                    Directory.CreateDirectory(PropertiesDestinationDir);
                }

                // This resolves to the project directory itself. UpdateMetaLibraryData copies the
                // library metadata into its out\_meta folder.
                MetaLibDestinationDir = Path.Combine(ProjectFileInfo.Directory.FullName);

                // LoadReferences reads ProjectDocument, so the document has to be loaded first.
                LoadDocument();
                LoadReferences();
                return this;
            }

            return null;
        }



        /// <summary>
        /// Builds References from the loaded .csproj. Each direct reference is expanded recursively
        /// into one shared list, then duplicates are removed by ReferencePath, keeping the first
        /// occurrence in traversal order.
        /// </summary>
        private void LoadReferences()
        {
            Reporter.Instance.Logger.Information($"Loading dependency tree for project '{ProjectFileInfo.FullName}'");

            // ToList builds the direct reference objects once, so each one is expanded only once
            // below.
            var dependenciesRoot = GetDirectDependencies(ProjectDocument, ProjectFileInfo.FullName, this).ToList();
            var flattenDependencies = new List<IReference>();
            foreach (var depRootRef in dependenciesRoot)
            {
                GetReferenceDependencies(depRootRef, this, flattenDependencies);
            }

            // DistinctBy is lazy, so References is an iterator over flattenDependencies that
            // re-runs the filter on every enumeration. The string keys are compared
            // case-sensitively by the default HashSet comparer.
            References = DistinctBy(flattenDependencies, p => p.ReferencePath);
        }



        private string GetTwinProjectFilePath()
        {
            // Recomputed on every call, including by LoadDocument, so both resolve to the same
            // file only while the solution's answer does not change.
            var connectorCsProjName = string.Concat(PlcProject.Source.Name, "Connector.csproj");
            return PlcProject.Solution.GetConnectorProject(connectorCsProjName);
        }



        /// <summary>
        /// Writes the localizable strings to a temporary .resx next to the source output, copies it
        /// into Properties, deletes the temporary file, and makes sure the .csproj has the designer
        /// and embedded-resource entries. It needs RetrieveProject to have run first for
        /// PropertiesDestinationDir and ProjectDocument.
        /// </summary>
        internal void GenerateLocalization(OutputProjectConfig config, IEnumerable<(string Name, string Type, string Value)> localizables)
        {
            string filename = "Localizations.resx";
            // For example, SourceOutputDirectory C:\p\out\src gives
            // C:\p\out\loc\Localizations.resx, because GetFullPath collapses the "..". The loc
            // folder must already exist, since FileMode.Create does not create directories.
            var fileToGenerate = Path.GetFullPath(Path.Combine(config.SourceOutputDirectory, "..", "loc", filename));

            // The writer sits inside the stream's using, so the resx content is generated when the
            // writer is disposed and the file is complete before the copy below.
            using (var outStream = new FileStream(fileToGenerate, FileMode.Create))
            {
                using (var rsxWriter = new System.Resources.NetStandard.ResXResourceWriter(outStream))
                {
                    // Names are compared in upper case and the first one wins: given "Start" and
                    // then "START", only "Start" is written.
                    var distinct = DistinctBy(localizables, p => p.Name.ToUpper());
                    foreach (var localizable in distinct)
                    {
                        // Each entry is stored under its Name with its Value as a string resource.
                        System.Resources.NetStandard.ResXDataNode rsxDataNode = new System.Resources.NetStandard.ResXDataNode(localizable.Name, localizable.Value);
                        rsxWriter.AddResource(rsxDataNode);
                    }
                }
            }

            FileInfo generatedFile = new FileInfo(fileToGenerate);
            // Overwrites any previous Localizations.resx in Properties, then the temporary copy is
            // removed.
            File.Copy(generatedFile.FullName, Path.Combine(PropertiesDestinationDir, generatedFile.Name), true);                        
            File.Delete(generatedFile.FullName);

            AddCustomToolToResourceFile();
        }

        private void AddCustomToolToResourceFile()
        {
            // GetXName adds no namespace, so this finds Compile items only in a .csproj whose
            // elements have no XML namespace. The match is on the exact Update text
            // Properties\Localizations.Designer.cs.
            bool alreadyExists = ProjectDocument.Root.Descendants(GetXName("ItemGroup"))
                                                     .Descendants(GetXName("Compile"))
                                                     .Where(p => p.Attribute(GetXName("Update"))?.Value == @"Properties\Localizations.Designer.cs")
                                                     .Any();

            // Only the Compile entry is checked. When it exists, nothing is added or saved, so
            // repeated calls do not duplicate the ItemGroups.
            if (!alreadyExists)
            {
                string path = "\"Properties\\Localizations.Designer.cs\"";
                // Marks the designer file as generated at design time and nests it under
                // Localizations.resx.
                XElement rsxDesignerParent = XElement.Parse($"<ItemGroup><Compile Update = {path}> <DesignTime > True </DesignTime ><AutoGen> True </AutoGen ><DependentUpon> Localizations.resx </DependentUpon ></Compile ></ItemGroup >");
                ProjectDocument.Root.Add(rsxDesignerParent);

                // Declares the resx as an embedded resource whose public code generator writes
                // Localizations.Designer.cs.
                rsxDesignerParent = XElement.Parse($"<ItemGroup><EmbeddedResource Update=\"Properties\\Localizations.resx\"><Generator>PublicResXFileCodeGenerator</Generator><LastGenOutput>Localizations.Designer.cs</LastGenOutput></EmbeddedResource></ItemGroup>");
                ProjectDocument.Root.Add(rsxDesignerParent);

                // Saves the whole in-memory document, so any other change made to ProjectDocument
                // is written too.
                ProjectDocument.Save(ProjectFileInfo.FullName);
            }
        }

        /// <summary>
        /// Produces a name without a namespace; see the match rule in AddCustomToolToResourceFile.
        /// </summary>
        private XName GetXName(string name)
        {
            return XName.Get(name);
        }





        /// <summary>
        /// Does nothing when ProjectFileInfo is null, that is when RetrieveProject was not called
        /// or found no connector project. Sources are copied before metadata, and neither copy
        /// depends on the other.
        /// </summary>
        internal void UpdateConnectorProject(OutputProjectConfig config)
        {
            if (ProjectFileInfo != null)
            {
                UpdateTwinSourceFiles(config);
                UpdateMetaLibraryData(config);
            }
        }

        /// <summary>
        /// Deletes the grandparent of LibraryOutputDirectory recursively, but only when the parent
        /// is named like the PLC project and the grandparent is named "out". For example,
        /// ...\out\MyPlc\lib deletes ...\out together with everything in it.
        /// </summary>
        private void DeleteOutputFolder(OutputProjectConfig config)
        {
            var outputDir = new DirectoryInfo(config.LibraryOutputDirectory);

            if (outputDir.Parent.Name == PlcProject.Name && outputDir.Parent.Parent.Name == "out")
            {
                Directory.Delete(outputDir.Parent.Parent.FullName, true);
            }
        }

        // Copy source files to twinlib project from projext
        private void UpdateTwinSourceFiles(OutputProjectConfig config)
        {
            // Skips the copy when the source output already lies under the connector project's
            // directory, judged by a plain string prefix test on the full paths.
            if (!config.SourceOutputDirectory.StartsWith(ProjectFileInfo.Directory.FullName))
            {
                if (!Directory.Exists(SourceDestinationDir))
                {
                    Directory.CreateDirectory(SourceDestinationDir);
                }

                // Only files directly in the source output folder are copied, not subfolders, and
                // existing files of the same name are overwritten.
                var sourceFiles = Directory.EnumerateFiles(config.SourceOutputDirectory).Select(p => new FileInfo(p));
                foreach (var sourceFile in sourceFiles)
                {
                    File.Copy(sourceFile.FullName, Path.Combine(SourceDestinationDir, sourceFile.Name), true);
                }
            }
        }

        private void UpdateMetaLibraryData(OutputProjectConfig config)
        {
            // Same prefix rule as UpdateTwinSourceFiles, applied to the library output.
            if (!config.LibraryOutputDirectory.StartsWith(ProjectFileInfo.Directory.FullName))
            {
                // MetaLibDestinationDir is the project directory itself, so the metadata lands in
                // <project>\out\_meta.
                string metaDataDir = Path.Combine(MetaLibDestinationDir, "out", "_meta");

                if (!Directory.Exists(metaDataDir))
                {
                    Directory.CreateDirectory(metaDataDir);
                }

                // Only top-level files are copied, and existing files of the same name are
                // overwritten.
                var metaFiles = Directory.EnumerateFiles(config.LibraryOutputDirectory).Select(p => new FileInfo(p));
                foreach (var metaFile in metaFiles)
                {
                    File.Copy(metaFile.FullName, Path.Combine(metaDataDir, metaFile.Name), true);
                }
            }
        }



        /// <summary>
        /// Lazy filter that yields each element whose key has not been seen yet. The first element
        /// with a key wins, and keys are compared with the default equality comparer of TKey.
        /// </summary>
        private static IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already present, and that element is then
                // skipped.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        private void LoadDocument()
        {
            ProjectDocument = XDocument.Load(GetTwinProjectFilePath());
        }



        #region Models.

        /// <summary>
        /// Reads PackageReference items from direct ItemGroup children of the root, matched without
        /// an XML namespace. The query is deferred, so the PackageReference constructors run, and
        /// can throw, only when it is enumerated.
        /// </summary>
        private static IEnumerable<IReference> PackageReferences(XDocument csproj, string projectFile)
        {
            return
                from ig in csproj.Root.Elements("ItemGroup")
                from pr in ig.Elements("PackageReference")
                select new PackageReference(pr, projectFile);
        }

        /// <summary>
        /// Adds reference to the shared list and then expands it. A package is expanded from the
        /// first .nupkg in its global-packages folder, and a project from its own .csproj. The same
        /// list object is passed through every recursive call and is also returned.
        /// </summary>
        private static IEnumerable<IReference> GetReferenceDependencies(IReference reference, TwinProject twinProject = null, List<IReference> dependencies = null, int depth = 0)
        {
            if (dependencies == null)
            {
                dependencies = new List<IReference>();
            }

            // Added before expanding, so deeper levels already see it in their Exists checks. A
            // project reference is added here with no duplicate check, and LoadReferences removes
            // the repeats.
            dependencies.Add(reference);
            depth++;

            switch (reference)
            {
                case PackageReference packageRef:
                    {
                        // The package stays in the list but is not expanded when its
                        // <id>\<version> folder is missing from the global packages folder.
                        var packagePath = PackageReferenceNugetPath(packageRef);
                        if (Directory.Exists(packagePath))
                        {
                            // Only the first .nupkg in the folder is read, and the reader is
                            // disposed at the end of this case block.
                            using var packageArchiveReader = Directory.GetFiles(packagePath)
                                              .Where(p => p.EndsWith(".nupkg"))
                                              .Select(a => new PackageArchiveReader(a))
                                              .FirstOrDefault();
                            if (packageArchiveReader != null)
                            {
                                // Dependencies from every target-framework group of the package
                                // are merged; no framework is picked.
                                foreach (var packageDependencyGroup in packageArchiveReader.GetPackageDependencies())
                                {
                                    var packageReferences = packageDependencyGroup.Packages.Select(p => new PackageReference(p));

                                    var newDependency = new List<IReference>();
                                    foreach (var dependency in packageReferences)
                                    {
                                        // The key is the package folder path, which includes the
                                        // version, so one id at two versions counts as two
                                        // entries.
                                        if (!dependencies.Exists(p => p.ReferencePath == dependency.ReferencePath))
                                        {
                                            newDependency.Add(dependency);
                                            dependencies.Add(dependency);
                                        }
                                    }

                                    // Recursion starts only after the whole group is registered,
                                    // so siblings are not re-added further down. Each recursive
                                    // call adds its reference again at its start, which leaves a
                                    // second copy that LoadReferences later removes.
                                    newDependency.ForEach(p => GetReferenceDependencies(p, twinProject, dependencies, depth));
                                }
                            }
                        }

                        break;
                    }
                case ProjectReference projRef:
                    {
                        // GetProjectDependencies loads the referenced .csproj and also stores its
                        // direct references on projRef.References.
                        foreach (var dependency in GetProjectDependencies(projRef, twinProject))
                        {
                            GetReferenceDependencies(dependency, twinProject, dependencies, depth);
                        }
                        break;
                    }
            }

            depth--;
            return dependencies;
        }
        

        
        /// <summary>
        /// Prefers a single TargetFramework element. Otherwise it splits TargetFrameworks on ';',
        /// so "net48;net6.0" gives two entries. If neither element exists, reading tfs.Value throws
        /// a NullReferenceException.
        /// </summary>
        private static IEnumerable<string> TargetFrameworks(XDocument csproj)
        {
            var tf = csproj.Root.XPathSelectElement("PropertyGroup/TargetFramework");
            var tfs = csproj.Root.XPathSelectElement("PropertyGroup/TargetFrameworks");
            return tf == null
                ? tfs.Value.Split(';')
                : new List<string> { tf.Value };
        }

        /// <summary>
        /// Common shape for package and project references. ReferencePath is the key used for every
        /// de-duplication in this class.
        /// </summary>
        public interface IReference
        {
            /// The path to the reference, the path to project file
            /// for a project reference or path to package directory for a package reference.
            string ReferencePath { get; }

            /// The Version specified on the referenced package or project.
            string Version { get; }
        }

        /// A package reference from a project or packages.config file.
        private class PackageReference : IReference
        {
            public string Include { get; set; }
            /// <summary>
            /// Alias for Include, used when building the package folder path.
            /// </summary>
            public string Name => Include;
            public string Version { get; set; }
            /// <summary>
            /// Both Include and Version attributes are required. If either is missing, the
            /// resulting error is wrapped with the project file's path, and Include may still be
            /// null in that message.
            /// </summary>
            public PackageReference(XElement packageReferenceNode, string projectFile)
            {
                try
                {
                    Include = packageReferenceNode.Attribute(XName.Get("Include")).Value;
                    Version = packageReferenceNode.Attribute(XName.Get("Version")).Value;
                    // Computed once from the lower-cased id and version; see
                    // PackageReferenceNugetPath.
                    ReferencePath = PackageReferenceNugetPath(this);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Could not parse 'Name' or 'Version' of the package '{Include}' reference in project {projectFile}", ex);
                }

            }

            /// <summary>
            /// Built from a .nupkg dependency, where Version is the dependency range's original
            /// text rather than one resolved version.
            /// </summary>
            public PackageReference(PackageDependency pd)
            {
                Include = pd.Id;
                Version = pd.VersionRange.OriginalString;
                ReferencePath = PackageReferenceNugetPath(this);
            }

            public string ReferencePath { get; }
        }

        /// <summary>
        /// A referenced .csproj, identified by its directory.
        /// </summary>
        internal class ProjectReference : IReference
        {
            private readonly TwinProject _prj;
            public IEnumerable<IReference> References { get; internal set; } = new List<IReference>();
            public ProjectReference(string directory, string projectPath, TwinProject prj)
            {
                // The Include path is resolved against the directory of the .csproj that declares
                // the reference.
                ProjectFileInfo = new FileInfo(Path.GetFullPath(Path.Combine(directory, DirectSolution.ToLocalPath(projectPath))));
                // This is the TwinProject that started the walk, passed unchanged through the
                // recursion, not the referenced project.
                _prj = prj;
            }

            public TwinProject Twin => _prj;
            public FileInfo ProjectFileInfo { get; }
            public string ProjectFilePath => ProjectFileInfo.FullName;
            /// <summary>
            /// The key is the project's directory, so two project files in one folder count as the
            /// same reference.
            /// </summary>
            public string ReferencePath => ProjectFileInfo.Directory.FullName;

            public string Version
            {
                get
                {
                    if (_prj.PlcProject.Source is ProjectSource prjSource)
                    {
                        return prjSource.GetPlcProjectVersionInfo();
                    }

                    return "0.0.0.0";
                }
            }
        }
        #endregion

        #region reference_helpers

        /// <summary>
        /// Resolved once, when the type is initialized, from NuGet's default settings without a
        /// solution-specific root.
        /// </summary>
        private static string nugetDir = SettingsUtility.GetGlobalPackagesFolder(Settings.LoadDefaultSettings(null));

        private static string PackageReferenceNugetPath(PackageReference package)
        {
            // This follows the global packages folder layout <root>\<id>\<version>, which holds
            // ids and versions in lower case.
            return Path.Combine(nugetDir, package.Name.ToLowerInvariant(), package.Version.ToLowerInvariant());
        }

        private IEnumerable<IReference> GetDirectDependencies(XDocument projectDocument, string pathToCsproj, TwinProject twinProject)
        {
            try
            {
                // Package references come first in the result, then project references, each in
                // document order.
                var directory = FileDirectory(pathToCsproj);
                var packages = PackageReferences(projectDocument, pathToCsproj);
                var prj = ProjectReferences(projectDocument, directory, twinProject);

                return packages.Concat(prj);
            }
            catch (Exception ex)
            {
                // The query above is deferred, so this catch covers only building it, not errors
                // raised while it is later enumerated.
                throw new Exception($"Failed to retrieve package reference from project '{twinProject.ProjectFileInfo.FullName}'", ex);
            }
        }

        /// <summary>
        /// Unlike GetDirectDependencies, the .csproj is loaded eagerly here, so a missing or
        /// malformed file fails inside this try. The error message names the root connector
        /// project, not the referenced one.
        /// </summary>
        private static IEnumerable<IReference> GetProjectDependencies(ProjectReference project, TwinProject twinProject)
        {
            try
            {
                var csprojDocument = XDocument.Load(project.ProjectFilePath);
                var directory = FileDirectory(project.ProjectFilePath);
                var packages = PackageReferences(csprojDocument, project.ProjectFilePath);
                var prj = ProjectReferences(csprojDocument, directory, twinProject);

                // Kept on the ProjectReference as a lazy query over the loaded document.
                project.References = packages.Concat(prj);

                return project.References;
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to retrieve package reference from project '{twinProject.ProjectFileInfo.FullName}'", ex);
            }
        }

        private static IEnumerable<IReference> ProjectReferences(XDocument csproj, string directory, TwinProject twinProject)
        {
            // Every ProjectReference must have an Include attribute, or reading .Value throws when
            // the query is enumerated.
            return from ig in csproj.Root.Elements("ItemGroup")
                   from pr in ig.Elements("ProjectReference")
                   select new ProjectReference(directory, pr.Attribute("Include").Value, twinProject);
        }



        private static string FileDirectory(string path)
        {
            FileInfo info = new FileInfo(path);
            return info.Directory.FullName;
        }
        #endregion

        /// <summary>
        /// Converts References to ControllerLibrary entries on the first call only. On an exception
        /// it logs a warning and returns the entries built so far, and that partial list stays
        /// cached for later calls.
        /// </summary>
        public IEnumerable<ControllerLibrary> RetrieveReferences()
        {
            if (_references == null)
            {
                _references = new List<ControllerLibrary>();

                try
                {
                    // References that are neither packages nor projects are ignored by the switch.
                    foreach (var reference in References)
                    {
                        switch (reference)
                        {
                            case PackageReference pr: CreatePackageReference(pr, _references); break;
                            case ProjectReference pr: CreateProjectReference(pr, _references); break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Reporter.Instance.Logger.Warning($"There was a problem retrieving references from the project '{ProjectFileInfo.Name}'. References from 'vortex config' file will be used.\n{ex.ToString()}");
                }


            }

            return _references;
        }

        /// <summary>
        /// Adds one ControllerLibrary for a restored package. It needs a library file, a matching
        /// .json and a version.info file; if any is missing, nothing is added.
        /// </summary>
        private void CreatePackageReference(PackageReference reference, IList<ControllerLibrary> references)
        {
            if (!Directory.Exists(reference.ReferencePath))
            {
                return;
            }

            // A package can carry its metadata under _meta, and lib is the fallback when _meta is
            // absent.
            var metaDirectory = Path.Combine(reference.ReferencePath, "_meta");
            var libDirectory = Path.Combine(reference.ReferencePath, "lib");

            var referenceDirectory = Directory.Exists(metaDirectory) ? new DirectoryInfo(metaDirectory) : new DirectoryInfo(libDirectory);
            if (!Directory.Exists(referenceDirectory.FullName))
            {
                return;
            }

            // Only the top level of the chosen folder is searched, and the first .library or
            // .compiled-library file is used.
            FileInfo lbnMetadataFileInfo = referenceDirectory
                .EnumerateFiles("*.*")
                .AsQueryable()
                .Where(p => p.Name.EndsWith(".library") || p.Name.EndsWith(".compiled-library"))
                .FirstOrDefault();
            if (lbnMetadataFileInfo == null)
            {
                return;
            }

            var rootReferenceDirectory = new DirectoryInfo(reference.ReferencePath);
            FileInfo metaProjectSetting = null;

            // The .info files are searched in all subfolders, and the first match of each name is
            // used.
            var VersionFi = referenceDirectory.EnumerateFiles("version.info", SearchOption.AllDirectories).FirstOrDefault();
            var companyFi = referenceDirectory.EnumerateFiles("company.info", SearchOption.AllDirectories).FirstOrDefault();
            var titleFi = referenceDirectory.EnumerateFiles("title.info", SearchOption.AllDirectories).FirstOrDefault();
            var placeholderFi = referenceDirectory.EnumerateFiles("placeholder.info", SearchOption.AllDirectories).FirstOrDefault();

            if (lbnMetadataFileInfo != null)
            {
                // The settings file shares the library's base name, e.g. "MyLib.compiled-library"
                // looks for "MyLib.json" anywhere below the folder.
                string metalibFileName = lbnMetadataFileInfo.FullName.EndsWith(".library")
                                       ? lbnMetadataFileInfo.Name.Replace(".library", ".json")
                                       : lbnMetadataFileInfo.Name.Replace(".compiled-library", ".json");

                metaProjectSetting = referenceDirectory
                    .EnumerateFiles("*.*", SearchOption.AllDirectories)
                    .AsQueryable()
                    .Where(p => p.Name == metalibFileName)
                    .FirstOrDefault();
            }

            var connectorDllFile = rootReferenceDirectory.EnumerateFiles("*Connector.dll", SearchOption.AllDirectories).FirstOrDefault();

            // Only if there is a library or a compiled-library
            if (lbnMetadataFileInfo != null && metaProjectSetting != null && VersionFi != null)
            {
                // The .lbz is searched from the package root, not only from the metadata folder.
                var pseudoSourceFile = rootReferenceDirectory
                   .EnumerateFiles("*.lbz", SearchOption.AllDirectories)
                   .FirstOrDefault()?
                   .FullName;

                var version = "unknown-version";
                // Used when no company.info exists. Title and placeholder stay null without their
                // files.
                var company = Constants.VortexCompanyName;
                string title = null;
                string placeholder = null;

                // The file text is taken as-is, including any trailing newline.
                using (StreamReader asr = new StreamReader(VersionFi.FullName))
                {
                    version = asr.ReadToEnd();
                }

                if (companyFi != null)
                {
                    using (StreamReader sr = new StreamReader(companyFi.FullName))
                    {
                        company = sr.ReadToEnd();
                    }
                }
                if (titleFi != null)
                {
                    using (StreamReader sr = new StreamReader(titleFi.FullName))
                    {
                        title = sr.ReadToEnd();
                    }
                }
                if (placeholderFi != null)
                {
                    using (StreamReader sr = new StreamReader(placeholderFi.FullName))
                    {
                        placeholder = sr.ReadToEnd();
                    }
                }

                // LibraryName strips the extension, e.g. "MyLib.compiled-library" becomes "MyLib".
                // The '-' before "library" keeps the first Replace from matching there. Without an
                // .lbz, the pseudo project comes from an empty PseudoProjectSource.
                references.Add(new ControllerLibrary
                {
                    MetaPath = metaProjectSetting != null ? metaProjectSetting.FullName :  null,                 
                    ControllerLibraryFile = lbnMetadataFileInfo != null ? lbnMetadataFileInfo.FullName : null,
                    LibraryName = lbnMetadataFileInfo != null
                                ? lbnMetadataFileInfo.Name.Replace(".library", string.Empty).Replace(".compiled-library", string.Empty)
                                : null,
                    Company = company,
                    Version = version,
                    Title = title,
                    Placeholder = placeholder,
                    IsProjectReference = false,
                    PseudoProject = pseudoSourceFile != null
                                    ? PlcProject.FactoryFromPseudoSource(PseudoProjectSource.Retrieve(rootReferenceDirectory
                                                                         .EnumerateFiles("*.lbz", SearchOption.AllDirectories)
                                                                         .FirstOrDefault()?
                                                                         .FullName))
                                    : PlcProject.FactoryFromPseudoSource(PseudoProjectSource.Factory()),
                });
            }
        }

        /// <summary>
        /// Adds one ControllerLibrary for a referenced project. It requires a _meta folder with a
        /// library file and a matching .json; there is no lib fallback and no version.info
        /// requirement.
        /// </summary>
        private void CreateProjectReference(ProjectReference reference, IList<ControllerLibrary> references)
        {
            if (!Directory.Exists(reference.ReferencePath))
            {
                return;
            }

            // Only <project dir>\_meta is checked.
            DirectoryInfo metaDirectory = new DirectoryInfo(Path.Combine(reference.ReferencePath, "_meta"));
            if (!Directory.Exists(metaDirectory.FullName))
            {
                return;
            }
            
            // Only the top level of _meta is searched, and the first .library or .compiled-library
            // file is used.
            FileInfo metadataFile = metaDirectory.EnumerateFiles("*.*")
                                                 .AsQueryable()
                                                 .Where(p => p.Name.EndsWith(".library")  || p.Name.EndsWith(".compiled-library"))
                                                 .FirstOrDefault();

            

            if (metadataFile == null) 
            {
                return;
            }

            var rootReferenceDirectory = new DirectoryInfo(reference.ReferencePath);
            FileInfo metaProjectSetting = null;

            // Try to find metadata
            var VersionFi = metaDirectory.EnumerateFiles("version.info", SearchOption.AllDirectories).FirstOrDefault();
            // Each .info file found below _meta overrides the matching value read from the PLC
            // project source.
            var companyFi = metaDirectory.EnumerateFiles("company.info", SearchOption.AllDirectories).FirstOrDefault();
            var titleFi = metaDirectory.EnumerateFiles("title.info", SearchOption.AllDirectories).FirstOrDefault();
            var placeholderFi = metaDirectory.EnumerateFiles("placeholder.info", SearchOption.AllDirectories).FirstOrDefault();


            if (metadataFile != null)
            {
                string metalibFileName = metadataFile.FullName.EndsWith(".library") 
                                       ? metadataFile.Name.Replace(".library", ".json") 
                                       : metadataFile.Name.Replace(".compiled-library", ".json");

                metaProjectSetting = metaDirectory
                    .EnumerateFiles("*.*", SearchOption.AllDirectories)
                    .AsQueryable()
                    .Where(p => p.Name == metalibFileName)
                    .FirstOrDefault();
            }

            // metadataFile is already non-null here, so whether an entry is added depends on
            // finding the .json.
            if (metadataFile != null && metaProjectSetting != null)
            {
                // The defaults come from this twin's own PLC project source, not from the
                // referenced project.
                var version = this.PlcProject.Source.GetPlcProjectVersionInfo();
                var company = this.PlcProject.Source.GetPlcCompanyInfo();
                var title = this.PlcProject.Source.GetPlcTitleInfo();
                var placeholder = this.PlcProject.Source.GetPlcPlaceholderInfo();

                if (VersionFi != null)
                {
                    using (StreamReader sr = new StreamReader(VersionFi.FullName))
                    {
                        version = sr.ReadToEnd();
                    }
                }
                if (companyFi != null)
                {
                    using (StreamReader sr = new StreamReader(companyFi.FullName))
                    {
                        company = sr.ReadToEnd();
                    }
                }
                if (titleFi != null)
                {
                    using (StreamReader sr = new StreamReader(titleFi.FullName))
                    {
                        title = sr.ReadToEnd();
                    }
                }
                if (placeholderFi != null)
                {
                    using (StreamReader sr = new StreamReader(placeholderFi.FullName))
                    {
                        placeholder = sr.ReadToEnd();
                    }
                }

                // The first .lbz anywhere under the referenced project's directory, or null when
                // there is none.
                var pseudoSourceFile = rootReferenceDirectory
                    .EnumerateFiles("*.lbz", SearchOption.AllDirectories)
                    .FirstOrDefault()?
                    .FullName;

                // True when some internal PLC project of the solution has a twin whose project
                // directory string equals ReferencePath exactly.
                var isPartOfSolution = DirectSolution.Get.InternalPlcProjects.Any(p => p.Twin?.ProjectFileInfo?.DirectoryName == reference.ReferencePath);

                references.Add(new ControllerLibrary
                {
                    MetaPath = metaProjectSetting != null ? metaProjectSetting.FullName : null,
                    ControllerLibraryFile = metadataFile != null ? metadataFile.FullName : null,
                    LibraryName = metadataFile != null
                                        ? metadataFile.Name.Replace(".library", string.Empty).Replace(".compiled-library", string.Empty)
                                        : null,
                    Version = version,
                    Company = company,
                    Title = title,
                    Placeholder = placeholder,
                    IsProjectReference = true,
                    IsPartOfSolution = isPartOfSolution,
                    PseudoProject = pseudoSourceFile != null
                                    ? PlcProject.FactoryFromPseudoSource(PseudoProjectSource.Retrieve(rootReferenceDirectory
                                                                         .EnumerateFiles("*.lbz", SearchOption.AllDirectories)
                                                                         .FirstOrDefault()?
                                                                         .FullName))
                                    : PlcProject.FactoryFromPseudoSource(PseudoProjectSource.Factory()),
                });
            }
        }


        public static string GetVersionAsString(string informationalVersionInfo = ("0.0.0.0"))
        {
            if (informationalVersionInfo == null)
            {
                return "0.0.0.0";
            }

            // Normalizes separators before parsing, e.g. "1.2.3-rc/7" becomes "1.2.3-rc-7".
            informationalVersionInfo = informationalVersionInfo.Replace('/', '-').Replace('_', '-').Replace(" ", string.Empty);

            // Parsed as a semantic version, so text that is not valid semver leaves this method
            // through whatever the parser does on failure.
            var v = new SemVer.SemVer(informationalVersionInfo);
            if (!v.IsPreRelease)
            {
                return $"{v.Major}.{v.Minor}.{v.Patch}.0";
            }

            else if (int.TryParse(v.BuildMetadataIdentifiers.FirstOrDefault(), out int x))
            {
                return $"{v.Major}.{v.Minor}.{v.Patch}.{v.BuildMetadataIdentifiers[0]}";
            }

            else
            {
                return $"{v.Major}.{v.Minor}.{v.Patch}.{v.PreReleaseIdentifiers.ElementAtOrDefault(1) ?? "0"}";
            }

        }

        public string GetAssemblyVersion()
        {
            try
            {
                // Requires RetrieveProject to have set ProjectFileInfo. A missing file only lands
                // in the empty catch.
                using (StreamReader sr = new StreamReader(Path.Combine(this.ProjectFileInfo.Directory.FullName, "Properties", "AssemblyInfo.cs")))
                {
                    while (!sr.EndOfStream)
                    {
                        // Spaces are removed, so "[assembly: AssemblyInformationalVersion(" also
                        // matches, and the first matching line is used.
                        string sig = sr.ReadLine().Trim().Replace(" ", string.Empty);
                        if (sig.StartsWith("[assembly:AssemblyInformationalVersion("))
                        {
                            return GetVersionAsStringFromAssemblyInformationVersionAttribute(sig);
                        }
                    }
                }
            }
            catch (Exception) { }


            try
            {
                string version = XDocument.Load(this.ProjectFileInfo.FullName).Root.Descendants().Where(p => p.Name == "InformationalVersion")?.FirstOrDefault()?.Value;

                version = GetVersionAsString(version);

                if (version != null) return version;
            }
            catch (Exception) { }


            return "0.0.0.0";
        }

        private static string GetVersionAsStringFromAssemblyInformationVersionAttribute(string attribute)
        {
            // Skips "(" and the opening quote, and length drops the closing quote. For X("1.0"),
            // "(" is at 1, so start is 3; ")" is at 7, so length is 7-3-1=3, giving "1.0".
            int start = attribute.IndexOf("(") + 2;
            int length = attribute.IndexOf(")") - start - 1;
            return GetVersionAsString(attribute.Substring(start, length));
        }



    }

}
