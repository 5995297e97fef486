/*
 * Connects one PLC project of a solution to a companion .NET project named after it plus
 * "Connector". It reads declaration and implementation blocks from the parsed XML project, links
 * generated source files into the connector project, writes a localization resource, and keeps
 * library references and version data in step. The .NET side goes through EnvDTE
 * (GetOutputProject, GetVsLangProject, GetOrCreateFolder). The PLC side goes through the tree item
 * held in _source (IECProject, PlcProject, LibraryManager). Library data flows from the connector
 * project's references (RetrieveReferences, cached in References) into InstallProjectLibraries,
 * which compares them with the PLC project file and a shared on-disk cache before installing and
 * adding placeholders. Version text from AssemblyInfo.cs or the connector project file is
 * normalized by GetVersionAsString and written into the PLC project file's first PropertyGroup by
 * UpdateLibraryInfo.
 */
using EnvDTE;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using Vortex.Adapter.Project.Xml.Dtos;
using VSLangProj;
using System.Resources.NetStandard;
using System.Runtime.InteropServices;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics;
using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;
using Vortex.Adapter.Project.Xml.Tc3;
using Vortex.Adapter.Project.Xml.Tc3.FromTmc;
using Vortex.Adapter.Project.Direct;
using System.Xml.Linq;
using TCatSysManagerLib;

namespace Vortex.Adapter.Project.Xml.Tc3
{
    /// <summary>
    /// IPlcProject for one PLC node. Name is fixed at construction, while the tree item and the XML
    /// model can later be swapped by UpdateContent.
    /// </summary>
    public class Tc3PlcProject : IPlcProject
    {
        /// <summary>
        /// Source of the solution's .NET projects (through SolutionDotNetProjects) and of the DTE
        /// used for builds and configuration changes.
        /// </summary>
        private Tc3Solution _solution;
        private IEnumerable<IPlcProject> _externalProject;

        /// <summary>
        /// Stores the tree item and parsed XML and takes Name from the tree item's Name.
        /// Registration of MessageFilter is skipped when it already reports itself as registered,
        /// so creating several projects registers it only once.
        /// </summary>
        public Tc3PlcProject(Tc3Solution solution, ITcSmTreeItem7 source, TcPlcProject xmlProject)
        {
            _solution = solution;
            _source = source;
            this.XmlPlcProjectSource = xmlProject;
            // Clears the lazily built item list so the pous getter walks the tree again on first
            // use.
            _pous = null;
            // Namespace and OutputProjectName both derive from this value, e.g. "Plc1" gives
            // namespace "Plc1" and connector project "Plc1Connector".
            Name = _source.Name;
            if (!MessageFilter.IsRegistered)
            {
                MessageFilter.Register();
            }
        }

        /// <summary>
        /// Finds a top-level item of the connector project by exact name, or adds a folder with
        /// that name when none matches. Precondition: the connector project is in the solution,
        /// because the lookup reads its ProjectItems directly.
        /// </summary>
        private EnvDTE.ProjectItem GetOrCreateFolder(string name)
        {
            var outputProject = this.GetOutputProject();
            // EnvDTE item collections are 1-based, so the index runs from 1 to Count inclusive.
            for (int i=1;i<=outputProject.ProjectItems.Count;i++)
            {
                if(outputProject.ProjectItems.Item(i).Name == name)
                {
                    return outputProject.ProjectItems.Item(i);
                }
            }
            
            return outputProject.ProjectItems.AddFolder(name);
        }
        /// <summary>
        /// Kind string passed to AddFolder when nested folders are created below.
        /// </summary>
        const string physicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        /// <summary>
        /// Looks for a child folder by name under projectItem and adds it when absent. A failed
        /// AddFolder loops back to search again, so a folder that appeared in the meantime is
        /// returned. With the counter raised before each attempt, the sixth failure throws
        /// DirectoryNotFoundException carrying the last exception's text.
        /// </summary>
        private EnvDTE.ProjectItem GetOrCreateFolder(
            EnvDTE.ProjectItem projectItem, string name)
        {
            int retries = 0;
            while (true)
            {
                this.GetOutputProject();
                for (int i = 1; i <= projectItem.ProjectItems.Count; i++)
                {
                    if (projectItem.ProjectItems.Item(i).Name == name)
                    {
                        return projectItem.ProjectItems.Item(i);
                    }
                }
                try
                {
                    // Counted before the call, so attempts 1 to 5 may fail and retry; the failure
                    // at retries 6 throws.
                    retries++;
                    return projectItem.ProjectItems.AddFolder(name, physicalFolderKind);
                }
                catch (Exception e)
                {
                    if(retries>5)
                    {
                        throw new DirectoryNotFoundException(
                            "Unable to create solution folder " + name + " in project " + this.Namespace + "." + this.Name + " ["+e.ToString()+"]");
                    }
                }
            }
        }
        /// <summary>
        /// Prunes folder items whose name matches no file in files, comparing plain file names
        /// only. It returns the names of items still left in the folder: those that match a file,
        /// plus those whose removal kept failing. LinkGeneratedFilesToProject uses that list to
        /// skip adding links that already exist.
        /// </summary>
        private static IEnumerable<string> RemoveNonExistingItemsFromProject(
            EnvDTE.ProjectItem generatedFolder,
            List<System.IO.FileInfo>  files)
        {
            // Names of items left in place; a removed item never enters this list.
            List<string> result=new List<string>();
            for (int i = 1; i <= generatedFolder.ProjectItems.Count; i++)
            {
                string linkedFileName  = generatedFolder.ProjectItems.Item(i).Name;
                bool removed = false;
                int retries = 0;
                // The loop runs only while the item is not among the generated files; a removal
                // ends it, a failure rereads the name and retries, up to five times, after which
                // the item is kept, and a name that matches after a failure stops the retry.
                while (!files.Exists(p => p.Name == linkedFileName))
                {
                    Reporter.Instance.Logger.Debug("Removing non-existing link to " + linkedFileName);
                    try
                    {
                        // Removing shifts later items down by one, so the index steps back to check
                        // the item that now takes the removed one's place.
                        generatedFolder.ProjectItems.Item(i).Remove();
                        removed = true;
                        i--;
                        break;
                    }
                    catch (Exception )
                    {
                        Reporter.Instance.Logger.Debug("Retry Removing non-existing link to " + linkedFileName);
                        if (++retries > 5)
                        {
                            break;
                        }
                        linkedFileName = generatedFolder.ProjectItems.Item(i).Name;
                    }
                }
                // Items whose name matched a file skip the while loop and arrive here with removed
                // still false, so they are listed as kept alongside items whose removal failed.
                if (!removed)
                {
                    Reporter.Instance.Logger.Debug("Retry Removing non-existing link to " + linkedFileName);
                    result.Add(linkedFileName);
                }
            }
            return result;
        }

        /// <summary>
        /// Links files only when CreateOutputProject finds the connector project. When it is
        /// missing, the warning is logged and nothing else happens.
        /// </summary>
        public void AddOrUpdateConnectorProject(OutputProjectConfig config)
        {
            if (this.CreateOutputProject(config, true))
            {
                this.LinkGeneratedFilesToProject(config);
            }
        }
        /// <summary>
        /// Tree item of this PLC project; replaced by UpdateContent, and every lookup below starts
        /// from its current value.
        /// </summary>
        private ITcSmTreeItem7 _source { get; set; }
        /// <summary>
        /// Looks up the child named Name plus " Project" (e.g. "Plc1 Project") and casts it to
        /// ITcPlcIECProject2. The lookup is repeated on each access, so it always follows the
        /// current _source.
        /// </summary>
        private ITcPlcIECProject2 IECProject
        {
            get
            {
                string name = this.Name + " Project";
                return (TCatSysManagerLib.ITcPlcIECProject2)_source.LookupChild(name);
            }
        }
        /// <summary>
        /// The same child as IECProject, as a plain tree item. It is used for the "References"
        /// lookup and to reach the system manager when saving.
        /// </summary>
        private ITcSmTreeItem PlcProject
        {
            get
            {
                string name = this.Name + " Project";
                return _source.LookupChild(name);
            }
        }
        /// <summary>
        /// The "References" child of the project node, cast to the library manager. Each access
        /// repeats both lookups, so loops reading it resolve it again on every iteration.
        /// </summary>
        private ITcPlcLibraryManager LibraryManager
        {
            get
            {
                return (TCatSysManagerLib.ITcPlcLibraryManager)PlcProject.LookupChild("References");
            }
        }
        /// <summary>
        /// Searches the solution's .NET projects by name on every call and returns null when no
        /// project matches or when its Object is not a VSProject.
        /// </summary>
        public VSProject GetVsLangProject()
        {
            return this._solution
                .SolutionDotNetProjects()
                .ToList().Find(p => p.Name == this.OutputProjectName)?.Object as VSProject;
        }
        /// <summary>
        /// The connector project "&lt;name&gt;Connector" of the open solution; null when it has none.
        /// </summary>
        private EnvDTE.Project GetOutputProject()
        {
            return this._solution
                .SolutionDotNetProjects()
                .ToList().Find(p => p.Name == this.OutputProjectName);
        }
        /// <summary>
        /// True when the solution holds the connector project, so the generated files can be linked
        /// into it; none is made here, and a missing one is reported.
        /// </summary>
        private bool CreateOutputProject(OutputProjectConfig config, bool reportMissing)
        {
            if (this.GetOutputProject() != null)
            {
                return true;
            }
            Reporter.Instance.Logger.Warning("Connector project '" + this.OutputProjectName + "' is not in the solution; the generated files in '"
                + config.SourceOutputDirectory + "' are not linked.");
            return false;
        }
        /// <summary>
        /// Lazily yields the first element for each key, in source order. HashSet.Add returns false
        /// for a key already seen, so later duplicates are dropped. For keys "Title" and "TITLE"
        /// upper-cased by the caller, only the first pair survives.
        /// </summary>
        public IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        public string Name { get; }
        /// <summary>
        /// Used as the namespace handed to every block wrapper and as the folder name under
        /// "_generated".
        /// </summary>
        public string Namespace { get { return this.Name; } }
        public string OutputProjectName { get { return this.Name + "Connector"; } }

        public Tc3Solution ParentSolution { get { return _solution; } }
        /// <summary>
        /// Depth-first, pre-order walk that appends every non-null child and its descendants into
        /// one shared collection, creating it on the first call only. For A with children B (which
        /// has child C) and D, the result is A, B, C, D.
        /// </summary>
        private IEnumerable<ITcSmTreeItem7> GetNestedItems(TCatSysManagerLib.ITcTreeItemCollection children,
            ICollection<TCatSysManagerLib.ITcSmTreeItem7> innerObjects = null)
        {
            if (innerObjects == null)
            {
                innerObjects = new List<TCatSysManagerLib.ITcSmTreeItem7>();
            }
            foreach (TCatSysManagerLib.ITcSmTreeItem7 child in children)
            {
                if (child != null)
                {
                    innerObjects.Add(child);
                    Reporter.Instance.Logger.Verbose("Loading block {filePath}", child.PathName);
                    // Recursion passes the same collection, so nested calls add to it, and their
                    // return values are not needed.
                    this.GetNestedItems(child.ChildItems, innerObjects);
                }
            }
            return innerObjects;
        }
        /// <summary>
        /// Entry overload for a single item. It walks what enumerating the item yields, adding each
        /// entry and descending through its ChildItems with the collection overload. The item
        /// passed in is not itself added.
        /// </summary>
        private IEnumerable<ITcSmTreeItem7> GetNestedItems(TCatSysManagerLib.ITcSmTreeItem7 children,
            ICollection<TCatSysManagerLib.ITcSmTreeItem7> innerObjects = null)
        {
            if (innerObjects == null)
            {
                innerObjects = new List<TCatSysManagerLib.ITcSmTreeItem7>();
            }
            foreach (TCatSysManagerLib.ITcSmTreeItem7 child in children)
            {
                innerObjects.Add(child);
                Reporter.Instance.Logger.Verbose("Loading block {filePath}", child.PathName);
                this.GetNestedItems(child.ChildItems, innerObjects);
            }
            return innerObjects;
        }
        /// <summary>
        /// Parsed PLC project. ProjectPath and TmcFilePath come from here, and every block getter
        /// re-reads its lists.
        /// </summary>
        public TcPlcProject XmlPlcProjectSource { get; private set; }
        /// <summary>
        /// Cache for pous; null means not yet built. It is reset by the constructor and by
        /// UpdateContent.
        /// </summary>
        private IEnumerable<ITcSmTreeItem7> _pous = null;
        /// <summary>
        /// Builds the item list on first read from the "&lt;Name&gt; Project" child. When that
        /// lookup throws, it walks from _source itself and logs a warning.
        /// </summary>
        private IEnumerable<ITcSmTreeItem7> pous
        {
            get
            {
                if (this._pous == null)
                {
                    ITcSmTreeItem7 project = _source;
                    try
                    {
                        string name = this._source.Name + " Project";
                        project = this._source.LookupChild(name) as TCatSysManagerLib.ITcSmTreeItem7;
                    }
                    catch (Exception)
                    {
                        Reporter.Instance.Logger.Warning("Unable to find project root. Perfomance might be degraded.");
                    }

                    this._pous = this.GetNestedItems(project);
                }
                return this._pous;
            }
        }
        /// <summary>
        /// Programs come from PlcObjects, kept only when the item is a POU whose block type is
        /// PROGRAM. Each call wraps them in new ImplementationBlock instances under Namespace.
        /// </summary>
        private IEnumerable<ImplementationBlock> GetProgramBlocks()
        {
            return this.XmlPlcProjectSource.PlcObjects.ToList().FindAll(p => (p.Item is TcPlcObjectPou &&
                (p.Item as TcPlcObjectPou).BlockType() == BlockTypeEnum.PROGRAM)).ConvertAll(p => new ImplementationBlock(p.Item as TcPlcObjectPou, this.Namespace));
        }
        /// <summary>
        /// Structs are taken from Duts with null entries skipped; a new list is built on each call.
        /// </summary>
        private IEnumerable<DeclarationBlock> GetStructBlocks()
        {
            return this.XmlPlcProjectSource.Duts.ToList().FindAll(p => p!=null && p.BlockType()==BlockTypeEnum.STRUCT).ConvertAll(p => new DeclarationBlock (p, this.Namespace));
        }
        /// <summary>
        /// Same filter as GetStructBlocks, keeping ENUM declarations.
        /// </summary>
        private IEnumerable<DeclarationBlock> GetEnumBlocks()
        {
            return this.XmlPlcProjectSource.Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.ENUM).ConvertAll(p => new DeclarationBlock(p, this.Namespace));
        }
        /// <summary>
        /// Same filter as GetStructBlocks, keeping UNION declarations.
        /// </summary>
        private IEnumerable<DeclarationBlock> GetUnionBlocks()
        {
            return this.XmlPlcProjectSource.Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.UNION).ConvertAll(p => new DeclarationBlock(p, this.Namespace));
        }
        /// <summary>
        /// Same filter as GetStructBlocks, keeping ALIAS declarations.
        /// </summary>
        private IEnumerable<DeclarationBlock> GetAliasBlocks()
        {
            return this.XmlPlcProjectSource.Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.ALIAS).ConvertAll(p => new DeclarationBlock(p, this.Namespace));
        }
        /// <summary>
        /// Every non-null global variable list becomes a declaration block; no block-type filter
        /// applies.
        /// </summary>
        private IEnumerable<DeclarationBlock> GetGlobalVariableTables()
        {
            return this.XmlPlcProjectSource.Gvls.ToList().FindAll(p => p != null).ConvertAll(p => new DeclarationBlock(p, this.Namespace ));
        }
        /// <summary>
        /// Function blocks come from Pous, unlike programs, which are read from PlcObjects.
        /// </summary>
        private IEnumerable<ImplementationBlock> GetFunctionBlocks()
        {
            return this.XmlPlcProjectSource.Pous.ToList().FindAll(p => p != null && p.BlockType()==BlockTypeEnum.FUNCTION_BLOCK).ConvertAll(p => new ImplementationBlock(p, this.Namespace));
        }
        
        /// <summary>
        /// Builds only the connector project under the solution's active configuration. The third
        /// argument of BuildProject makes the call wait for the build to finish. It needs the
        /// connector project to exist, since its UniqueName is read.
        /// </summary>
        public void BuildOutputProject()
        {
            var activeConfiguration=this.ParentSolution.DTE.Solution.SolutionBuild.ActiveConfiguration;
            Reporter.Instance.Logger.Information("Building connector project '" + this.Name + "'");
            var outputProject = this.GetOutputProject();
            this.ParentSolution.DTE.Solution.SolutionBuild.BuildProject(activeConfiguration.Name, outputProject.UniqueName, true);
        }
        /// <summary>
        /// Writes Localizations.resx from (key, unused, value) triples and then places a copy of it
        /// in the connector project's Properties folder with a code-generating custom tool. Each
        /// run overwrites the file, so entries from earlier runs are not kept.
        /// </summary>
        public void GenerateLocalizationResources(OutputProjectConfig config,
           List<(string, string, string)> localizables)
        {
            
            var vsproject = this.GetVsLangProject();
            if (vsproject == null)
            {
                // Tries to link the connector project once. If it is still absent, vsproject stays
                // null and only the .resx file on disk is produced.
                this.AddOrUpdateConnectorProject(config);
                vsproject = this.GetVsLangProject();
            }
            var resourceFileName = "Localizations.resx";
            // Two levels above the output directory, then "loc". For SourceOutputDirectory
            // C:\w\src\out the file is C:\w\loc\Localizations.resx after GetFullPath resolves the
            // ".." parts.
            var filePath=Path.GetFullPath(Path.Combine(config.SourceOutputDirectory, "..", "..", "loc", resourceFileName));
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // FileMode.Create truncates an existing file, so the writer always starts from an
            // empty resource set.
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            using (var writer = new ResXResourceWriter(fileStream))
            {
                // Keys are compared upper-cased, so "Ok" and "OK" count as one entry and the first
                // one wins. Item1 is the resource name and Item3 its value.
                foreach (var  v in this.DistinctBy(localizables, p => p.Item1.ToUpper()))
                    {
                    ResXDataNode d = new ResXDataNode(v.Item1, v.Item3);
                    writer.AddResource(d);
                    }
              }
            if (vsproject == null)
            {
                return;
            }
            // Ensures a top-level Properties folder exists. A failure here is only logged, and the
            // code below then finds no folder and adds nothing.
            string propertiesFolderName = "Properties";
            try
            {
                bool hasProperties = false;
                foreach (ProjectItem pi in vsproject.Project.ProjectItems)
                {
                    if (pi.Name == propertiesFolderName)
                    {
                        hasProperties = true;
                        break;
                    }
                }
                if (!hasProperties)
                {
                    vsproject.Project.ProjectItems.AddFolder(propertiesFolderName);
                }
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("Unable to create folder '" + propertiesFolderName + "' in project " + this.OutputProjectName + " " + e.Message);
            }

            // In the first Properties folder, any existing Localizations.resx item is opened to
            // learn its directory, then closed, deleted from disk and removed. The fresh file is
            // then copied in. Only the first matching item is handled.
            foreach (EnvDTE.ProjectItem pi in vsproject.Project.ProjectItems)
            {
                var hasResFile = false;
                if (pi.Name == propertiesFolderName)
                {
                    try
                    {
                        for (int i = 1; i <= pi.ProjectItems.Count; i++)
                        {
                            if (pi.ProjectItems.Item(i).Name == resourceFileName)
                            {
                                pi.ProjectItems.Item(i).Open();
                                // Document.Path is the document's directory, so the file name is
                                // appended to get the file to delete.
                                var file = Path.Combine(pi.ProjectItems.Item(i).Document.Path, resourceFileName);
                                pi.ProjectItems.Item(i).Document.Close(vsSaveChanges.vsSaveChangesPrompt);
                                System.IO.File.Delete(file);
                                pi.ProjectItems.Item(i).Remove();
                                break;
                            }
                        }
                        if (!hasResFile)
                        {
                            var item = pi.ProjectItems.AddFromFileCopy(filePath);
                            // ResXFileCodeGenerator makes the project generate a resource accessor
                            // class from the copied file.
                            item.Properties.Item("CustomTool").Value = "ResXFileCodeGenerator";
                        }
                        // The folder has been handled, so the scan of top-level items stops.
                        break;
                    }
                    catch (COMException e)
                    {
                        // A COMException with exactly this duplicate-link message is ignored
                        // without logging; any other COM error is logged as a warning. The match
                        // is on the full English text.
                        if (e.Message != "Cannot add the file '"
                            + new FileInfo(filePath).Name + "'. There is already a linked file in this folder with the same name.")
                        {
                            Reporter.Instance.Logger.Warning(
                          "Unable to update localization file in project " + this.OutputProjectName, e);
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        // Non-COM failures are logged only at Information level and also stop the
                        // scan.
                        Reporter.Instance.Logger.Information(e.ToString());
                        break;
                    }
                }

            }

        }
        /// <summary>
        /// Null until References is first read; it is never cleared, UpdateContent included.
        /// </summary>
        IEnumerable<ControllerLibrary> references;
        public IEnumerable<ControllerLibrary> References
        {
            get
            {
                if (references == null)
                {
                    references = this.RetrieveReferences();
                }
                    return references;

            }
        }

        /// <summary>
        /// Builds library descriptors from the connector project's references whose file exists on
        /// disk. An assembly carrying the AssemblyPlcCounterPart attribute (matched by full type
        /// name) becomes the meta file. Otherwise, a .library or .compiled-library file in the same
        /// folder is paired with a .json of the same base name. A failure of the whole scan is
        /// logged and yields the entries gathered so far.
        /// </summary>
        private IEnumerable<ControllerLibrary> RetrieveReferences()
        {
            List<ControllerLibrary> result = new List<ControllerLibrary>();
            try
            {
                var vsproject = this._solution
                   .SolutionDotNetProjects()
                   .ToList().Find(p => p.Name == this.OutputProjectName)?.Object as VSProject;
                if (vsproject != null)
                {
                    vsproject.Project.Save();//must have locked could register getting version stamps
                    string projectPath = vsproject.Project.FullName;
                    foreach (VSLangProj.Reference reference in vsproject.References)
                    {
                        if (File.Exists(reference.Path)) //This necessary since this file is copied when a plclib isn't
                        {
                            var fileInfo = new FileInfo(reference.Path);
                            var parentFolder = fileInfo.Directory;
                            // Picks the first plc library file the folder enumeration returns;
                            // when both extensions are present, enumeration order decides which
                            // one is used.
                            var plcLibFile = parentFolder.EnumerateFiles().AsQueryable().Where(p => p.Name.EndsWith(".library")||p.Name.EndsWith(".compiled-library")).FirstOrDefault();
                            CustomAttributeData metaLibAttribute = null;
                            string version = string.Empty;
                            try
                            {
                                try
                                {
                                    // The attribute is matched by its full name as a string, so no
                                    // compile-time reference to its type is needed. LoadFrom loads
                                    // the assembly into the running process.
                                    metaLibAttribute = Assembly.LoadFrom(fileInfo.FullName).CustomAttributes
    .Where(p => p.AttributeType.FullName == "Vortex.Connector.Attributes.AssemblyPlcCounterPart").FirstOrDefault();
                                   
                                    if (metaLibAttribute != null)
                                    {
                                        try
                                        {
                                            var rawversion = Assembly.LoadFrom(fileInfo.FullName).CustomAttributes
    .Where(p => p.AttributeType.FullName == "System.Reflection.AssemblyInformationalVersionAttribute").FirstOrDefault();
                                            if (rawversion != null)
                                            {
                                                Reporter.Instance.Logger.Information($"Version of Plc library from '{fileInfo}'.");
                                                version = Tc3PlcProject.GetVersionAsString(rawversion.ConstructorArguments[0].Value.ToString());
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Reporter.Instance.Logger.Debug("No version information retrieved : '" + fileInfo.FullName + "' " + e.ToString() );
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Reporter.Instance.Logger.Debug("No plc lib meta data in file: '" + fileInfo.FullName+"' "+e.ToString());
                                }
                                if (metaLibAttribute != null)
                                {
                                    FileInfo metaFile = fileInfo;
                                     // LocalizationFolder goes three levels up from the
                                     // reference's folder into assets\loc and is set only when
                                     // that directory exists. For C:\p\lib\bin\Release it is
                                     // C:\p\assets\loc. LibraryName strips either extension, e.g.
                                     // "Lib.compiled-library" gives "Lib".
                                     result.Add(new ControllerLibrary
                                    {
                                        MetaPath = metaFile?.FullName,
                                        LocalizationFolder = System.IO.Path.GetFullPath(Path.Combine(parentFolder.FullName, "..", "..", "..", "assets", "loc")) is var z && System.IO.Directory.Exists(z) ? z : null,
                                        ControllerLibraryFile = plcLibFile?.FullName,
                                        LibraryName = plcLibFile?.Name.Replace(".library", string.Empty).Replace(".compiled-library", string.Empty),
                                        Version = version,
                                    });
                                    Reporter.Instance.Logger.Information("Loading reference meta file from dll: '" + metaFile.FullName+"'");
                                }
                                else if (plcLibFile != null)
                                {
                                    // The meta file name swaps the library extension for ".json":
                                    // "Lib.library" and "Lib.compiled-library" both give
                                    // "Lib.json".
                                    var metalibFileName = plcLibFile.FullName.EndsWith(".library")?
                                        plcLibFile.Name.Replace(".library", ".json"):
                                        plcLibFile.Name.Replace(".compiled-library", ".json");
                                    // When no such .json exists, MetaPath is null but the entry is
                                    // still added. Version stays empty on this path because it is
                                    // read only from assemblies.
                                    var  jsonLibFile = parentFolder.EnumerateFiles().AsQueryable().Where(p => p.Name==metalibFileName).FirstOrDefault();
                                     FileInfo metaFile = jsonLibFile;
                                     result.Add(new ControllerLibrary
                                    {
                                        MetaPath = metaFile?.FullName,
                                        LocalizationFolder = System.IO.Path.GetFullPath(Path.Combine(parentFolder.FullName, "..", "..", "..", "assets", "loc")) is var z && System.IO.Directory.Exists(z) ? z : null,
                                        ControllerLibraryFile = plcLibFile?.FullName,
                                        LibraryName = plcLibFile?.Name.Replace(".library", string.Empty).Replace(".compiled-library", string.Empty),
                                        Version = version,
                                    });
                                    Reporter.Instance.Logger.Information($"Loading reference meta file from meta file: '{metaFile?.FullName}' libary: '{plcLibFile}'");
                                }
                            }
                           
                            catch (Exception e)
                            {
                                // A failure for one reference is logged and the scan continues
                                // with the next reference.
                                Reporter.Instance.Logger.Warning("Failed to load reference meta data for reference: '" + fileInfo.FullName + "'");
                                Reporter.Instance.Logger.Debug("Failed to load reference meta data for reference: '" + fileInfo.FullName + "' " + e.ToString());
                            }

                        }

                    }
                }
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("There was a problem retrieving references from the project '"+this.OutputProjectName+"'. References from 'vortex config' file will be used.\n" + e.ToString());
            }
            return result;
        }
        /// <summary>
        /// Names of the PLC project's library references. This collection is indexed from 0, unlike
        /// the 1-based EnvDTE collections used elsewhere.
        /// </summary>
        public IEnumerable<string> EnumerateProjectLibraries()
        {
            List<string> result= new List<string>();
            for (int i=0;i<LibraryManager.References.Count;i++ )
            {
                result.Add(LibraryManager.References[i].Name);
            }
           return result;
        }
        /// <summary>
        /// Company value written into the PLC project file, passed as the company of every
        /// placeholder, and required when matching existing references in InstallProjectLibraries.
        /// </summary>
        public const string VortexCompanyName = "Vortex.Library";
       /// <summary>
       /// Saves the connector project and switches its build configuration to "Release|any cpu". It
       /// checks all PLC objects, where failure only warns, and saves the PLC project as both a
       /// .library and a .compiled-library into the Release output path. It then restores the
       /// previous configuration and copies both files into the output path of that restored
       /// configuration.
       /// </summary>
       public void GenerateControllerLibraryFromProject()
        {
            var vsproject = GetVsLangProject();
            if (vsproject == null || vsproject.Project == null)
            {
                Reporter.Instance.Logger.Information("Unable to retrieve twin project for project " +Namespace+"."+ Name+ " library will not compile");
                return;
            }
            vsproject.Project.Save();//must have locked could register getting version stamps
            // Returns the configuration in effect before the switch, which is restored further
            // down.
            var previousConfiguration=this.ParentSolution.SetBuildConfiguration("Release|any cpu", this.GetVsLangProject().Project.UniqueName);
            // Read after the switch, so this is the Release output path, e.g. bin\Release.
            var outputDir=this.GetMirrorProjectsOutputPath();
            var  libFileName= this.Name + ".library";
            var compiledLibFileName = this.Name + ".compiled-library";
            if(!this.IECProject.CheckAllObjects())
            {
                Reporter.Instance.Logger.Warning(
                    "Plc library check all objects failed. You should fix the library project and run the build again. We will try to compile the library though." );
            }
            //this seems unreliable sometines it blows up sometimes it generates an internalcompiler error
            //sometimes it just blows up when running parallel with using vstudio ui solution explorer...
            try
            {
                Reporter.Instance.Logger.Information(
                "Tc3 Library compile process for project " + this.Namespace + "." + this.Name + " version "+GetLibraryInfo(XmlPlcProjectSource.ProjectPath).Item1+" started...");
                this.IECProject.SaveAsLibrary(Path.Combine(outputDir, libFileName), false);
                this.IECProject.SaveAsLibrary(Path.Combine(outputDir, compiledLibFileName), false);
                Reporter.Instance.Logger.Information(
                    "Tc3 Library compile process for project " + this.Namespace + "." + this.Name + " done.");
                //this blew up ^when it attempted to save existing plclib file
                //you must disable the toolmanger otherwise plclib may always be locked
                //i still take a tiny risk that it may erase a valid existing file
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("Unable to create plc library reason: '"+e.Message+"'");
            }
            // Runs even when saving failed, because the exception above is caught, so the
            // configuration is always put back.
            this.ParentSolution.SetBuildConfiguration(previousConfiguration, this.GetVsLangProject().Project.UniqueName);
            try
            {
                // The target path is read again after restoring, so with a previous Debug
                // configuration the files go from bin\Release to bin\Debug; overwrite is allowed.
                File.Copy(Path.Combine(outputDir, libFileName), Path.Combine(this.GetMirrorProjectsOutputPath(), libFileName), true);
                File.Copy(Path.Combine(outputDir, compiledLibFileName), Path.Combine(this.GetMirrorProjectsOutputPath(), compiledLibFileName), true);
            }
            catch (Exception)
            {
                Reporter.Instance.Logger.Warning("Unable to replicate library file into build folder");
            }

        }
        /// <summary>
        /// Tuple of (project name, connector version from GetVersionFromAssemblyInfo, PLC project
        /// file path) in the order UpdateControllerLibraryVersionInfo reads it.
        /// </summary>
        public Tuple<string, string, string> GetLibraryVersionInfoForLateUpdate()
        {
            return new Tuple<string, string, string>(this.Name,this.GetVersionFromAssemblyInfo(), this.XmlPlcProjectSource.ProjectPath);
        }
        internal static void UpdateControllerLibraryVersionInfo(
            Tuple<string, string, string> updateInfo)
        {
            var name=updateInfo.Item1 ;
            var version = updateInfo.Item2  ;
            var file = updateInfo.Item3;
            if (GetLibraryInfo(file).Item1!=version)
            {
                UpdateLibraryInfo(version, file, name,VortexCompanyName);
                if(GetLibraryInfo(file).Item1 != version)
                {
                    Reporter.Instance.Logger.Error("Library info not updated!!!");
                    
                }
            }
            else
            {
                Reporter.Instance.Logger.Information("Skipping version update of controller project '"
                    + name + "' installed version match ('" + version + "')." );
            }
            
        }

        /// <summary>
        /// Sets ProjectVersion, Company, DefaultNamespace, Title and Released in the first
        /// PropertyGroup, adding each one that is missing. DefaultNamespace and Title both get
        /// projectName, and Released ends as "true". It saves the result to the project file and to
        /// a copy with ".version.update" appended, and returns the edited document.
        /// </summary>
        public static XDocument UpdateLibraryInfo(string version, string projectFile, string projectName,string company = VortexCompanyName)
        {
            Reporter.Instance.Logger.Information("Updating version info of project '"+projectName+"' to version '"+version+"("+company+")'  ("+projectFile+")");
            XDocument xDoc = XDocument.Load(projectFile);
            var ns = xDoc.Root.GetDefaultNamespace();
            // New elements are created as ns plus name, so they share the root's default
            // namespace; an element without it would be written with an empty xmlns.
            xDoc.Root.SetAttributeValue("xmlns", ns);
            // Only the first PropertyGroup directly under the root is read or changed, so the file
            // needs at least one.
            XElement mainGroup = xDoc.Root.Element(XName.Get("PropertyGroup", ns.NamespaceName));

            // Presence is tested among all descendants, but only a direct child is edited. When
            // the name occurs only deeper, Element returns null and a new direct child is added.
            var el = mainGroup.Descendants(XName.Get("ProjectVersion", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("ProjectVersion", ns.NamespaceName)) : null;
            if (el != null)
            {
                el.Value = version;
            }
            else
            {
                mainGroup.Add(new XElement(ns + "ProjectVersion", version));
            }

            el = mainGroup.Descendants(XName.Get("Company", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("Company", ns.NamespaceName)) : null;
            if (el != null)
            {
                el.Value = company;
            }
            else
            {
                mainGroup.Add(new XElement(ns + "Company", company));
            }
            el = mainGroup.Descendants(XName.Get("DefaultNamespace", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("DefaultNamespace", ns.NamespaceName)) : null;
            if (el != null)
            {
                el.Value = projectName;
            }
            else
            {
                mainGroup.Add(new XElement(ns + "DefaultNamespace", projectName));
            }
            el = mainGroup.Descendants(XName.Get("Title", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("Title", ns.NamespaceName)) : null;
            if (el != null)
            {
                el.Value = projectName;
            }
            else
            {
                mainGroup.Add(new XElement(ns + "Title", projectName));
            }
            el = mainGroup.Descendants(XName.Get("Released", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("Released", ns.NamespaceName)) : null;
            if (el != null)
            {
                el.Value = "true";
            }
            else
            {
                // The element is created with projectName as content and immediately overwritten
                // with "true", so both branches end with the same value.
                mainGroup.Add(new XElement(ns + "Released", projectName));
                mainGroup.Element(XName.Get("Released", ns.NamespaceName)).Value = "true";
            }
            xDoc.Save(projectFile);
            // The same content saved a second time beside the project file.
            xDoc.Save(projectFile + ".version.update");
            return xDoc;
        }
        /// <summary>
        /// Reads (version, company, title, defaultNamespace) from the first PropertyGroup, in that
        /// tuple order; each missing element gives an empty string. The xmlns attribute set below
        /// changes only the in-memory document, which is never saved here.
        /// </summary>
        public static (string, string, string,string) GetLibraryInfo(string projectFile)
        {
            string version = string.Empty;
            string company = string.Empty;
            string title = string.Empty;
            string defaultNamespace = string.Empty;
            
            XDocument xDoc = XDocument.Load(projectFile);
            var ns = xDoc.Root.GetDefaultNamespace();
            xDoc.Root.SetAttributeValue("xmlns", ns);
            XElement mainGroup = xDoc.Root.Element(XName.Get("PropertyGroup", ns.NamespaceName));

            var el = mainGroup.Descendants(XName.Get("ProjectVersion", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("ProjectVersion", ns.NamespaceName)) : null;
            if (el != null)
            {
                 version = el.Value;
            }

           el = mainGroup.Descendants(XName.Get("Company", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("Company", ns.NamespaceName)) : null;
            if (el != null)
            {
                 company = el.Value ;
            }
            el = mainGroup.Descendants(XName.Get("Title", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("Title", ns.NamespaceName)) : null;
            if (el != null)
            {
                 title = el.Value;
            } 
            el = mainGroup.Descendants(XName.Get("DefaultNamespace", ns.NamespaceName)).Any() ? mainGroup.Element(XName.Get("DefaultNamespace", ns.NamespaceName)) : null;
            if (el != null)
            {
                 defaultNamespace = el.Value ;
            }
            return (version, company, title,defaultNamespace);
        }
        /// <summary>
        /// Library repositories of the PLC project as (Name, Folder) pairs.
        /// </summary>
        public IEnumerable<(string, string)> EnumerateRepositories()
        {
            List<(string,string)> result = new List<(string, string)>();
            for (int i=0;i<LibraryManager.Repositories.Count;i++ )
            {
                result.Add((LibraryManager.Repositories[i].Name,LibraryManager.Repositories[i].Folder));
            }

            return result;
        }
        /// <summary>
        /// (library name, version) pairs recorded as installed. LoadLibraryCache replaces the list
        /// from refs.tmp and SaveLibraryCache writes it back, so it grows with each install across
        /// runs.
        /// </summary>
        private IList<(string, string)> installedLibrariesCache { get; set; } = new List<(string, string)>();
        /// <summary>
        /// Installs the library file into the named repository. A failure is only logged, so
        /// InstallProjectLibraries continues with removal and the placeholder.
        /// </summary>
        public void InstallLibraryToRepository(string repositoryName, ControllerLibrary libraryFile)
        {
            try
            {
                LibraryManager.InstallLibrary(repositoryName, libraryFile.ControllerLibraryFile, false);
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("Failed to install library '" + libraryFile.LibraryName + "' " + e.Message);
            }
        }
        /// <summary>
        /// Removes the reference by LibraryName and ignores any error, e.g. when the project has no
        /// such reference yet.
        /// </summary>
        public void RemoveLibrary(ControllerLibrary library)
        {
            try
            {
                LibraryManager.RemoveReference(library.LibraryName);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Looks up a top-level item of the connector project by name without creating one; returns
        /// null when absent. Precondition: the connector project exists.
        /// </summary>
        public EnvDTE.ProjectItem GetFolder(string name)
        {
            var outputProject = this.GetOutputProject();
            for (int i = 1; i <= outputProject.ProjectItems.Count; i++)
            {
                if (outputProject.ProjectItems.Item(i).Name == name)
                {
                    return outputProject.ProjectItems.Item(i);
                }
            }

            return null;
        }
        public string GetVersionFromAssemblyInfo()
        {
            var vsproject =this.GetVsLangProject();
            if (vsproject == null)
            {
                return "";
            }
            foreach (EnvDTE.ProjectItem pi in vsproject.Project.ProjectItems)
            {
                if (pi.Name == "Properties")
                {
                     foreach (EnvDTE.ProjectItem resourceItem in pi.ProjectItems)
                        {
                        if (resourceItem.Name == "AssemblyInfo.cs")
                        {
                            using (StreamReader sr = new StreamReader(resourceItem.Properties.Item("FullPath").Value.ToString()))
                            {
                                while (!sr.EndOfStream)
                                {
                                    // Spaces are removed so "[assembly:
                                    // AssemblyInformationalVersion(" and the unspaced form match
                                    // the same prefix.
                                    var line = sr.ReadLine().Trim().Replace(" ", "");
                                    if (line.StartsWith("[assembly:AssemblyInformationalVersion("))
                                    {
                                            return Tc3PlcProject.GetVersionAsStringFromAssemblyInformationVersionAttribute(line);
                                    }
                                   
                                }
                            }
                       }
                        }
                  
                }

            }
            try
            {
                // (XName)"InformationalVersion" has no namespace, so only elements in no namespace
                // match, as in project files without a default xmlns.
                var informationalVersionInfo = (XDocument.Load(vsproject.Project.FileName)
                  .Root.Descendants().Where(p => p.Name == (XName)"InformationalVersion")
                  .FirstOrDefault()?.Value);

                informationalVersionInfo = GetVersionAsString(informationalVersionInfo);
                if (informationalVersionInfo != null)
                {
                    return informationalVersionInfo;
                }
            }
            catch (Exception)
            {

            }
            return "0.0.0.0";
        }
        /// <summary>
        /// Takes the text between the first "(" and the first ")" and drops the quote on each side.
        /// For [assembly:AssemblyInformationalVersion("1.2.3-rc.1")], start skips ( and the opening
        /// quote, and the length stops before the closing quote, giving 1.2.3-rc.1, which becomes
        /// 1.2.3.1.
        /// </summary>
        public static string GetVersionAsStringFromAssemblyInformationVersionAttribute(string attribute)
        {
            int start = attribute.IndexOf("(") + 2;
            int end = attribute.IndexOf(")") - start - 1;
            return GetVersionAsString(attribute.Substring(start, end));
        }
        public static string GetVersionAsString(string informationalVersionInfo)
        {

            informationalVersionInfo =informationalVersionInfo.Replace('/', '-').Replace('_', '-').Replace(" ", string.Empty);
            var parsedVersion = new SemVer.SemVer(informationalVersionInfo);
            if (!parsedVersion.IsPreRelease)
            {
                return $"{parsedVersion.Major}.{parsedVersion.Minor}.{parsedVersion.Patch}.0";
            }
            else
            {
                int number;
                // The fourth part is the build metadata's number, else the second pre-release
                // label, else 0, e.g. "1.2.3-beta+4" and "1.2.3-beta.4" give 1.2.3.4, "1.2.3-beta"
                // gives 1.2.3.0.
                if (int.TryParse(parsedVersion.BuildMetadataIdentifiers.FirstOrDefault(), out number))
                {
                    // The parse only checks that the first build metadata identifier is numeric;
                    // its original text is what goes into the result.
                    return $"{parsedVersion.Major}.{parsedVersion.Minor}.{parsedVersion.Patch}.{parsedVersion.BuildMetadataIdentifiers[0]}";
                }
                else
                {
                    return $"{parsedVersion.Major}.{parsedVersion.Minor}.{parsedVersion.Patch}.{parsedVersion.PreReleaseIdentifiers.ElementAtOrDefault(1) ?? "0"}";
                }

            }
        }
        /// <summary>
        /// Joins the connector project's FullPath property with the OutputPath of its currently
        /// active configuration, made local by DirectSolution.ToLocalPath. The result changes when
        /// the active configuration changes. Precondition: the connector project exists.
        /// </summary>
        public string GetMirrorProjectsOutputPath()
        {
            var vsproject = this.GetVsLangProject();
            return  Path.Combine(
                vsproject.Project.Properties.Item("FullPath").Value.ToString(),
                DirectSolution.ToLocalPath(vsproject.Project.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString()));
        }
        /// <summary>
        /// Creates or finds "_generated\&lt;Namespace&gt;" in the connector project and prunes
        /// links to files no longer in SourceOutputDirectory. It then adds links for files not
        /// already present and, when LinkInferredTypes is set, repeats this for each external
        /// source under "_generated\externals". It returns the "_generated" folder.
        /// </summary>
        public EnvDTE.ProjectItem LinkGeneratedFilesToProject(OutputProjectConfig config)
        {
            var _generatedFolder = this.GetOrCreateFolder("_generated"); //the name _generated hide the folder by making it appear first alphabetically
            var namespaceFolder=this.GetOrCreateFolder(_generatedFolder, this.Namespace);
            // When the output directory is missing, both pruning and adding are skipped, so
            // existing links stay as they are.
            if (Directory.Exists(config.SourceOutputDirectory))
            {
                List<System.IO.FileInfo> outputFiles = Directory.EnumerateFiles(config.SourceOutputDirectory).ToList()
                        .ConvertAll<System.IO.FileInfo>((p) => new System.IO.FileInfo(p));
                // Names already in the folder after pruning; files with these names are not linked
                // again.
                var excludedFilesFromProject = RemoveNonExistingItemsFromProject(namespaceFolder, outputFiles).ToList();
                foreach (var file in outputFiles)
                {
                    Reporter.Instance.Logger.Verbose(string.Format("Adding link to the file'{0}' to project '{1}'", file, Name));
                    //only readd the links if it didn't get through the filter once above
                    if (!excludedFilesFromProject.Exists(p=>p==file.Name))
                    {
                        try
                        {
                            //these files are likely to exist already
                            namespaceFolder.ProjectItems.AddFromFile(Path.Combine(config.SourceOutputDirectory, file.FullName));
                        }
                        catch(Exception)
                        {
                        }
                    }
                }
            }

            if (config.LinkInferredTypes)
            {
                var twinFolder = this.GetOrCreateFolder(_generatedFolder, "externals");
                this.LinkExternals(config, twinFolder);
            }
                return _generatedFolder;
        }
        /// <summary>
        /// For each (folder name, directory) pair with a non-null name, mirrors that directory's
        /// files into a subfolder of the given folder with the same prune-then-add steps used for
        /// the namespace folder.
        /// </summary>
        private void LinkExternals(OutputProjectConfig config, EnvDTE.ProjectItem generatedFolder)
        {
            foreach (var kvp in config.ExternalSourcesOutput)
            {
                if(kvp.Item1!= null)
                {
                    List<System.IO.FileInfo> outputFiles = Directory.EnumerateFiles(kvp.Item2).ToList()
                    .ConvertAll<System.IO.FileInfo>((p) => new System.IO.FileInfo(p));
                    var twinFolder = this.GetOrCreateFolder(generatedFolder, kvp.Item1);
                    var excludedFilesFromProject = RemoveNonExistingItemsFromProject(twinFolder, outputFiles).ToList();
                    foreach (var file in outputFiles)
                    {
                        Reporter.Instance.Logger.Verbose(string.Format("Adding link to the file'{0}' to project external project '{1}'", file, Name));
                        //only readd the links if it didn't get through the filter once above
                        if (!excludedFilesFromProject.Exists(p => p == file.Name))
                        {
                            try
                            {
                                //these files likely to exist already
                                twinFolder.ProjectItems.AddFromFile(Path.Combine(kvp.Item2, file.FullName));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
             

            }
        }
        /// <summary>
        /// Swaps in a new tree item and XML model and drops the item cache. Name, the references
        /// cache and the installed-libraries cache are kept.
        /// </summary>
        public void UpdateContent(ITcSmTreeItem7 source,
            TcPlcProject xmlProject)
        {
            _source = source;
            this.XmlPlcProjectSource = xmlProject;
            _pous = null;

        }
        /// <summary>
        /// Each block property below rebuilds its list from XmlPlcProjectSource on every read;
        /// nothing is cached.
        /// </summary>
        public IEnumerable<IDeclarationBlock> GlobalVariableTables
        {
            get { return this.GetGlobalVariableTables(); }
        }
        public IEnumerable<IDeclarationBlock> StructBlocks
        {
            get { return this.GetStructBlocks(); }
        }
        public IEnumerable<IDeclarationBlock> UnionBlocks
        {
            get { return this.GetUnionBlocks(); }
        }
        public IEnumerable<IDeclarationBlock> AliasBlocks
        {
            get { return this.GetAliasBlocks(); }
        }
        public IEnumerable<IDeclarationBlock> EnumBlocks
        {
            get { return this.GetEnumBlocks(); }
        }
        public IEnumerable<IImplementationBlock> ProgramBlocks
        {
            get { return this.GetProgramBlocks(); }
        }
        public IEnumerable<IImplementationBlock> FunctionBlocks
        {
            get { return this.GetFunctionBlocks(); }
        }

        /// <summary>
        /// Concatenates in a fixed order: global variable lists, structs, unions, programs,
        /// function blocks, enums. Adding the implementation blocks compiles because
        /// IImplementationBlock is usable as IDeclarationBlock.
        /// </summary>
        public IEnumerable<IDeclarationBlock> DeclarationBlocks
        {
            get
            {
                List<IDeclarationBlock> result = new List<IDeclarationBlock>();
                result.AddRange(this.GlobalVariableTables);
                result.AddRange(this.StructBlocks);
                result.AddRange(this.UnionBlocks);
                result.AddRange(this.ProgramBlocks);
                result.AddRange(this.FunctionBlocks);
                result.AddRange(this.EnumBlocks);
                return result;
            }
        }
        /// <summary>
        /// A new TmcHandler is created from TmcFilePath on every read.
        /// </summary>
        public TmcHandler Tmc { get {
                return TmcHandler.Create(XmlPlcProjectSource.TmcFilePath, Namespace);
            }
        }

        /// <summary>
        /// Each read creates a fresh TmcHandler and returns its external projects.
        /// </summary>
        public IEnumerable<IPlcProject> ExternalProjects
        {
            get
            {
                return Tmc.ExternalProjects;
            }
        }
        /// <summary>
        /// Always null for this project type.
        /// </summary>
        public string TwinProjectsOutputDir
        {
            get { return null; }
        }
        public static IEnumerable<(string, string, string)> GetPlcReferences(string projectFile)
        {
            List<(string,string,string)> result = new List<(string, string, string)>();
            
            try
            {
                XDocument xDoc = XDocument.Load(projectFile);
                var ns = xDoc.Root.GetDefaultNamespace();
                xDoc.Root.SetAttributeValue("xmlns", ns);
                var itemGroups = xDoc.Root.Elements(XName.Get("ItemGroup", ns.NamespaceName));
                // Selects all children of every ItemGroup that contains at least one
                // LibraryReference, so non-library items in the same group are visited too and
                // skipped when they lack Include or hold fewer than three comma-separated parts.
                foreach (var elementList in itemGroups.Where(a => a.Elements(XName.Get("LibraryReference", ns.NamespaceName)).Any()).Elements())
                {
                    var r = elementList.Attribute("Include")?.Value;
                    if (r != null)
                    {
                        var parts = r.Split(',');
                        if (parts.Length > 2)
                            result.Add((parts[0].Trim(), parts[1].Trim(), parts[2].Trim()));
                    }
                }
                // Visits all children of every ItemGroup holding a PlaceholderResolution; children
                // without a Resolution element are skipped.
                foreach (var elementList in itemGroups.Where(a => a.Elements(XName.Get("PlaceholderResolution", ns.NamespaceName)).Any()).Elements())
                {
                    var r = elementList.Element(XName.Get("Resolution", ns.NamespaceName));
                    if (r != null)
                    {
                        var parts = r.Value.Split(new char[] { ',', '(', ')' });
                        result.Add((parts[0].Trim(), parts[1].Trim(), parts[2].Trim()));
                    }

                }
            }
            catch (Exception e)
            {
                // Any load or parse error ends both scans here; triples found before it are still
                // returned.
                Reporter.Instance.Logger.Error("Failed to retrieve referenced libraries in from project file " + projectFile + "["+e.ToString()+"]");
            }
            return result;
        }
        /// <summary>
        /// Folder "echac" under the process's current directory, created on demand. Its location
        /// therefore depends on where the process was started.
        /// </summary>
        private string GetTemporaryFolder()
        {
            var result=Path.Combine(Environment.CurrentDirectory, "echac");
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }
        /// <summary>
        /// One cache file path for every project, so pairs recorded by one project count as cached
        /// for any other project run from the same directory.
        /// </summary>
        private string GetReferencesCacheFile()
        {
            return Path.Combine(this.GetTemporaryFolder(), "refs.tmp");
        }
        /// <summary>
        /// Replaces installedLibrariesCache with the list stored in refs.tmp, using an
        /// XmlSerializer for the list's runtime type. On any failure, such as no file on the first
        /// run, the current list stays.
        /// </summary>
        private void LoadLibraryCache()
        {
            var path = this.GetReferencesCacheFile();
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(installedLibrariesCache.GetType());
                    installedLibrariesCache = formatter.Deserialize(sr) as IList<(string,string)>;
                }
            }
            catch (Exception)
            {
                //we can skip this. worse is attempt to installation every build.
            }
        }
        /// <summary>
        /// Overwrites refs.tmp with the current pairs; failures leave the file as it was.
        /// </summary>
        private void SaveLibraryCache()
        {
            var path = this.GetReferencesCacheFile();
            try
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(installedLibrariesCache.GetType());
                    formatter.Serialize(sw, installedLibrariesCache);
                }
            }
            catch (Exception)
            {
                //we can skip this. worse is attempt to installation every build.
            }
        }
        public void InstallProjectLibraries()
        {
            Reporter.Instance.Logger.Information("Installing project libraries into project '" + this.Name + "'");
            LoadLibraryCache();
            if (this.XmlPlcProjectSource != null && this.XmlPlcProjectSource.ProjectPath != null)
            {
                var currentProjectReferences= GetPlcReferences(this.XmlPlcProjectSource.ProjectPath);
                // The first read of References runs RetrieveReferences; later calls on this
                // instance reuse that result.
                foreach (var reference in this.References)
                {
                    var exists = currentProjectReferences.Where(
                        p=>p.Item1==reference.LibraryName&& p.Item2==reference.Version && p.Item3==VortexCompanyName).Any();
                    var cached= installedLibrariesCache.Where(p => p.Item1 == reference.LibraryName && p.Item2 == reference.Version).Any();
                    if(!exists || !cached)
                    {
                        this.InstallLibraryToRepository("System", reference);
                        this.RemoveLibrary(reference);
                        AddControllerLibrary(reference);
                        // Recorded even when installing or adding the placeholder only logged an
                        // error, since both catch their own exceptions.
                        installedLibrariesCache.Add((reference.LibraryName, reference.Version));
                        continue;
                    }
                    Reporter.Instance.Logger.Information("Library '"+ reference.LibraryName+ " ["+
                        reference.Version+"(Vortex.Library)]' is already referenced by the project '" + this.Name + "'");
                }
                // The placeholders reach the project file when the XAE project is saved.
                (PlcProject.SystemManager?.VsProject as EnvDTE.Project)?.Save("");
            }
            // Saved even when no project path is known, so a loaded cache is written back
            // unchanged.
            SaveLibraryCache();
        }
        /// <summary>
        /// Adds a placeholder that passes LibraryName twice, together with the version and the
        /// fixed company. An error whose message contains "already contained" is ignored; any other
        /// error is logged.
        /// </summary>
        public void AddControllerLibrary(ControllerLibrary library)
        {
            try
            {
                Reporter.Instance.Logger.Information("Installing library '" + library.LibraryName + "' version '" + library.Version + "'");
                LibraryManager.AddPlaceholder(library.LibraryName, library.LibraryName, library.Version, VortexCompanyName);
            }
            catch (Exception e)
            {
                if (!e.Message.Contains("already contained"))
                {
                    Reporter.Instance.Logger.Error("Unable to install library '" + library.LibraryName + "' version '" + library.Version + "'" + e.ToString());
                }
            }
        }
        /// <summary>
        /// No-op here; ExternalProjects on this class are read from the TMC data instead.
        /// </summary>
        public virtual void InjectExternalProjects(IEnumerable<IPlcProject> externalProject) { }


    }
}
