// Part of the stand-in for the XAE shell (Visual Studio with TwinCAT): the TwinCAT system manager
// of one XAE project (.tsproj) and its PLC tree, "TIPC" → "<Name>" → "<Name> Project" (the IEC
// project) → "References", read from the .tsproj and .plcproj files on disk. Not the maker's
// system manager: only the members the compiler calls; any other throws NotImplementedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using TCatSysManagerLib;

namespace XaeShell
{
    public class SystemManager : ITcSysManager
    {
        private readonly TreeItem _plcConfiguration;

        public SystemManager(string projectFile)
        {
            var directory = Path.GetDirectoryName(projectFile);
            PlcProjects = XDocument.Load(projectFile).Root.Elements("Project").Elements("Plc").Elements("Project")
                                   .Select(p => new IecProject((string)p.Attribute("Name"), Path.GetFullPath(Path.Combine(directory, Shell.ToLocalPath((string)p.Attribute("PrjFilePath"))))))
                                   .ToList();
            _plcConfiguration = new TreeItem("TIPC", PlcProjects.Select(p => new TreeItem(p.PlcName, p)));
        }

        /// <summary>The IEC project of each PLC project of the XAE project.</summary>
        public IList<IecProject> PlcProjects { get; }

        /// <summary>Paths are node names joined by '^', e.g. "TIPC^Demo^Demo Project".</summary>
        public ITcSmTreeItem LookupTreeItem(string bstrItem)
        {
            var names = bstrItem.Split('^');
            if (names[0] != _plcConfiguration.Name)
                throw new COMException($"Tree item '{bstrItem}' not found.");

            return names.Skip(1).Aggregate((ITcSmTreeItem)_plcConfiguration, (item, name) => item.LookupChild(name));
        }

        public object VsProject => throw new NotImplementedException($"'{nameof(ITcSysManager)}.{nameof(VsProject)}' is not implemented by the XAE shell stand-in.");
    }

    public class TreeItem : ITcSmTreeItem7
    {
        private readonly List<ITcSmTreeItem> _children;

        public TreeItem(string name, params IEnumerable<ITcSmTreeItem> children)
        {
            Name = name;
            _children = children.ToList();
        }

        public string Name { get; }

        public ITcSmTreeItem LookupChild(string bstrName)
        {
            return _children.FirstOrDefault(c => c.Name == bstrName) ?? throw new COMException($"Child '{bstrName}' of '{Name}' not found.");
        }

        public string PathName => throw NotImplemented(nameof(PathName));

        public ITcTreeItemCollection ChildItems => throw NotImplemented(nameof(ChildItems));

        public ITcSysManager SystemManager => throw NotImplemented(nameof(SystemManager));

        public IEnumerator GetEnumerator() => throw NotImplemented(nameof(GetEnumerator));

        protected static NotImplementedException NotImplemented(string member)
        {
            return new NotImplementedException($"'{member}' of a tree item is not implemented by the XAE shell stand-in.");
        }
    }

    /// <summary>"&lt;Name&gt; Project": the IEC project of a PLC project, on its .plcproj.</summary>
    public class IecProject : TreeItem, ITcPlcIECProject2
    {
        public IecProject(string plcName, string projectFile)
            : base(plcName + " Project", new LibraryManager())
        {
            PlcName = plcName;
            ProjectFile = projectFile;
        }

        public string PlcName { get; }

        public string ProjectFile { get; }

        /// <summary>True when each object the project compiles is on disk and reads as XML.</summary>
        public bool CheckAllObjects()
        {
            foreach (var file in Shell.PlcObjectFiles(ProjectFile))
            {
                try
                {
                    XDocument.Load(file);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Saves the project file and its objects, by their paths in the project, into a zip archive.</summary>
        public void SaveAsLibrary(string bstrLibraryPath, bool bInstall)
        {
            if (bInstall)
                throw NotImplemented(nameof(SaveAsLibrary) + " with install");

            var directory = Path.GetDirectoryName(ProjectFile);
            using (var archive = new ZipArchive(File.Create(bstrLibraryPath), ZipArchiveMode.Create))
            {
                foreach (var file in Shell.PlcObjectFiles(ProjectFile).Prepend(ProjectFile))
                {
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(directory, file).Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
        }
    }

    /// <summary>"References": the library manager of a PLC project.</summary>
    public class LibraryManager : TreeItem, ITcPlcLibraryManager
    {
        public LibraryManager()
            : base("References")
        {
        }

        public ITcPlcLibRepositories Repositories => throw NotImplemented(nameof(Repositories));

        public ITcPlcReferences References => throw NotImplemented(nameof(References));

        public void InstallLibrary(string bstrRepositoryName, string bstrLibPath, bool bOverwrite) => throw NotImplemented(nameof(InstallLibrary));

        public void RemoveReference(string bstrLibName, string bstrVersion = "", string bstrCompany = "") => throw NotImplemented(nameof(RemoveReference));

        public void AddPlaceholder(string bstrPlaceholderName, string bstrDefaultLibName, string bstrDefaultVersion, string bstrDefaultDistributor) => throw NotImplemented(nameof(AddPlaceholder));
    }
}
