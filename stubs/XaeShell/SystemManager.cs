// Part of the stand-in for the XAE shell (Visual Studio with TwinCAT): the TwinCAT system manager
// of one XAE project (.tsproj) and its PLC tree, "TIPC" → "<Name>" → "<Name> Project" (the IEC
// project) → "References" (the library manager, over the library repositories on disk), read
// from the .tsproj and .plcproj files on disk. Changes to a PLC project's references reach its
// .plcproj when the XAE project is saved. Not the maker's system manager: only the members the
// compiler calls; any other throws NotImplementedException.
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
            _plcConfiguration = new TreeItem("TIPC", PlcProjects.Select(p => new TreeItem(p.PlcName, p))) { Manager = this };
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

        /// <summary>The shell's project (EnvDTE.Project) of the .tsproj.</summary>
        public object VsProject { get; internal set; }

        /// <summary>Writes each PLC project whose references changed.</summary>
        internal void Save()
        {
            foreach (var project in PlcProjects)
            {
                project.Save();
            }
        }
    }

    public class TreeItem : ITcSmTreeItem7
    {
        private readonly List<ITcSmTreeItem> _children;

        public TreeItem(string name, params IEnumerable<TreeItem> children)
        {
            Name = name;
            _children = children.ToList<ITcSmTreeItem>();
            foreach (var child in children)
            {
                child.Parent = this;
            }
        }

        public string Name { get; }

        internal SystemManager Manager { private get; init; }

        public ITcSmTreeItem LookupChild(string bstrName)
        {
            return _children.FirstOrDefault(c => c.Name == bstrName) ?? throw new COMException($"Child '{bstrName}' of '{Name}' not found.");
        }

        public string PathName => throw NotImplemented(nameof(PathName));

        public ITcTreeItemCollection ChildItems => throw NotImplemented(nameof(ChildItems));

        public ITcSysManager SystemManager => Manager ?? Parent?.SystemManager;

        public IEnumerator GetEnumerator() => _children.GetEnumerator();

        protected TreeItem Parent { get; private set; }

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

        private XDocument _document;

        /// <summary>The .plcproj as the shell holds it, read when its references are first changed.</summary>
        internal XDocument Document => _document ??= XDocument.Load(ProjectFile);

        internal void Save()
        {
            _document?.Save(ProjectFile);
        }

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

        /// <summary>Saves the project file and its objects, by their paths in the project, into a zip archive; makes its folder.</summary>
        public void SaveAsLibrary(string bstrLibraryPath, bool bInstall)
        {
            if (bInstall)
                throw NotImplemented(nameof(SaveAsLibrary) + " with install");

            var directory = Path.GetDirectoryName(ProjectFile);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(bstrLibraryPath)));
            using (var archive = new ZipArchive(File.Create(bstrLibraryPath), ZipArchiveMode.Create))
            {
                foreach (var file in Shell.PlcObjectFiles(ProjectFile).Prepend(ProjectFile))
                {
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(directory, file).Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
        }
    }

    /// <summary>
    /// "References": the library manager of a PLC project. A library file is the zip archive that
    /// SaveAsLibrary writes; its project file gives the library's title, version and company.
    /// </summary>
    public class LibraryManager : TreeItem, ITcPlcLibraryManager
    {
        /// <summary>The environment variable naming the folder of the "System" repository.</summary>
        public const string RepositoryVariable = "XAE_LIBRARY_REPOSITORY";

        public LibraryManager()
            : base("References")
        {
        }

        private XDocument Project => ((IecProject)Parent).Document;

        public ITcPlcLibRepositories Repositories
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(RepositoryVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XaeShell", "Managed Libraries");
                }
                Directory.CreateDirectory(folder);
                return new LibraryRepositories(new LibraryRepository("System", Path.GetFullPath(folder)));
            }
        }

        public ITcPlcReferences References => throw NotImplemented(nameof(References));

        /// <summary>Copies the library file to &lt;repository&gt;/&lt;company&gt;/&lt;title&gt;/&lt;version&gt;/.</summary>
        public void InstallLibrary(string bstrRepositoryName, string bstrLibPath, bool bOverwrite)
        {
            XElement properties;
            using (var archive = ZipFile.OpenRead(bstrLibPath))
            using (var project = archive.Entries.First(e => e.FullName.EndsWith(".plcproj")).Open())
            {
                properties = XDocument.Load(project).Root.Elements().First(e => e.Name.LocalName == "PropertyGroup");
            }
            string Property(string name) => properties.Elements().First(e => e.Name.LocalName == name).Value;

            var repository = Repositories.Cast<ITcPlcLibRepository>().First(r => r.Name == bstrRepositoryName);
            var target = Path.Combine(repository.Folder, Property("Company"), Property("Title"), Property("ProjectVersion"), Path.GetFileName(bstrLibPath));
            if (File.Exists(target) && !bOverwrite)
                throw new IOException($"Library already exists: '{target}'.");

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(bstrLibPath, target, true);
        }

        /// <summary>Drops the library reference or placeholder of that name; none is no change.</summary>
        public void RemoveReference(string bstrLibName, string bstrVersion = "", string bstrCompany = "")
        {
            Project.Root.Elements().Where(e => e.Name.LocalName == "ItemGroup").Elements()
                   .Where(e => ((string)e.Attribute("Include"))?.Split(',')[0].Trim() == bstrLibName)
                   .Remove();
        }

        /// <summary>Adds the placeholder, resolved to "Library, Version (Company)".</summary>
        public void AddPlaceholder(string bstrPlaceholderName, string bstrDefaultLibName, string bstrDefaultVersion, string bstrDefaultDistributor)
        {
            var ns = Project.Root.GetDefaultNamespace();
            var resolution = $"{bstrDefaultLibName}, {bstrDefaultVersion} ({bstrDefaultDistributor})";
            ItemGroup(ns + "PlaceholderReference").Add(new XElement(ns + "PlaceholderReference", new XAttribute("Include", bstrPlaceholderName),
                new XElement(ns + "DefaultResolution", resolution), new XElement(ns + "Namespace", bstrPlaceholderName)));
            ItemGroup(ns + "PlaceholderResolution").Add(new XElement(ns + "PlaceholderResolution", new XAttribute("Include", bstrPlaceholderName),
                new XElement(ns + "Resolution", resolution)));
        }

        /// <summary>The project's item group of such items; a new one when it has none.</summary>
        private XElement ItemGroup(XName item)
        {
            var group = Project.Root.Elements(item.Namespace + "ItemGroup").FirstOrDefault(g => g.Elements(item).Any());
            if (group == null)
            {
                group = new XElement(item.Namespace + "ItemGroup");
                Project.Root.Add(group);
            }
            return group;
        }
    }

    public class LibraryRepositories : List<ITcPlcLibRepository>, ITcPlcLibRepositories
    {
        public LibraryRepositories(params ITcPlcLibRepository[] repositories)
            : base(repositories)
        {
        }
    }

    public record LibraryRepository(string Name, string Folder) : ITcPlcLibRepository;
}
