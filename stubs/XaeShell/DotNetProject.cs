// Part of the stand-in for the XAE shell (Visual Studio with TwinCAT): a .NET (SDK-style) project
// of the open solution over its .csproj. Its items are the files and folders of its folder and the
// files it links; its references are its file references. As the shell's project system does for
// SDK-style projects, what is linked, added or removed is written into the .csproj at once. Not the
// maker's project system: only the members the compiler calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;

namespace XaeShell
{
    internal class DotNetProject
    {
        private readonly string _projectFile;
        private readonly string _directory;
        private readonly XDocument _document;
        private readonly Item _root;

        /// <summary>A file or folder of the project; a linked file has its link path.</summary>
        private class Item
        {
            public string Name;
            public string FullPath;
            public string Link;
            public bool IsFolder;
            public Item Parent;
            public List<Item> Children = new List<Item>();
        }

        /// <summary>The project of projectFile, built in the configuration that configuration gives.</summary>
        public static Project Create(string projectFile, string uniqueName, Func<string> configuration)
        {
            return new DotNetProject(projectFile).CreateProject(uniqueName, configuration);
        }

        private DotNetProject(string projectFile)
        {
            _projectFile = projectFile;
            _directory = Path.GetDirectoryName(projectFile);
            _document = XDocument.Load(projectFile);
            _root = new Item { Name = Path.GetFileNameWithoutExtension(projectFile), FullPath = _directory, IsFolder = true };
            AddEntries(_root);
            foreach (var linked in _document.Root.Elements("ItemGroup").Elements().Where(e => e.Attribute("Link") != null))
            {
                var names = Shell.ToLocalPath((string)linked.Attribute("Link")).Split(Path.DirectorySeparatorChar);
                var folder = names.SkipLast(1).Aggregate(_root, (parent, name) => Child(parent, name) ?? Add(parent, new Item { Name = name, FullPath = Path.Combine(parent.FullPath, name), IsFolder = true }));
                Add(folder, new Item { Name = names.Last(), FullPath = Path.GetFullPath(Path.Combine(_directory, Shell.ToLocalPath((string)linked.Attribute("Include")))), Link = (string)linked.Attribute("Link") });
            }
        }

        private static void AddEntries(Item folder)
        {
            foreach (var entry in Directory.EnumerateFileSystemEntries(folder.FullPath).Where(e => folder.Parent != null || (Path.GetFileName(e) != "bin" && Path.GetFileName(e) != "obj" && Path.GetExtension(e) != ".csproj")))
            {
                var item = Add(folder, new Item { Name = Path.GetFileName(entry), FullPath = entry, IsFolder = Directory.Exists(entry) });
                if (item.IsFolder)
                    AddEntries(item);
            }
        }

        private static Item Child(Item folder, string name) => folder.Children.FirstOrDefault(c => c.Name == name);

        private static Item Add(Item folder, Item item)
        {
            item.Parent = folder;
            folder.Children.Add(item);
            return item;
        }

        /// <summary>The item's path in the project, as the .csproj writes it.</summary>
        private string ProjectPath(Item item) => item.Link ?? Path.GetRelativePath(_directory, item.FullPath).Replace(Path.DirectorySeparatorChar, '\\');

        private void Save()
        {
            _document.Save(_projectFile);
        }

        /// <summary>Into the item group of such items; a new one when there is none.</summary>
        private void AddToProject(XElement element)
        {
            var group = _document.Root.Elements("ItemGroup").FirstOrDefault(g => g.Elements(element.Name).Any());
            if (group == null)
            {
                group = new XElement("ItemGroup");
                _document.Root.Add(group);
            }
            group.Add(element);
            Save();
        }

        private Project CreateProject(string uniqueName, Func<string> configuration)
        {
            Project project = null;
            var references = _document.Root.Elements("ItemGroup").Elements("Reference").Elements("HintPath")
                                      .Select(h => ShellObject.Create<VSLangProj.Reference>(new Dictionary<string, Func<object[], object>>
                                      {
                                          ["get_Path"] = _ => Path.GetFullPath(Path.Combine(_directory, Shell.ToLocalPath(h.Value))),
                                      }))
                                      .ToList();
            var vsProject = ShellObject.Create<VSLangProj.VSProject>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Project"] = _ => project,
                ["get_References"] = _ => Shell.CreateCollection<VSLangProj.References>(references.Cast<object>().ToList()),
            });
            // The active configuration's Properties hold only OutputPath, read from configuration
            // at each call, while the shell's configuration has many more properties.
            var activeConfiguration = ShellObject.Create<Configuration>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Properties"] = _ => CreateProperties(("OutputPath", () => $"bin\\{configuration()}\\", null)),
            });

            project = ShellObject.Create<Project>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Name"] = _ => _root.Name,
                ["get_UniqueName"] = _ => uniqueName,
                ["get_FullName"] = _ => _projectFile,
                ["get_FileName"] = _ => _projectFile,
                ["get_Object"] = _ => vsProject,
                ["get_ProjectItems"] = _ => CreateProjectItems(_root),
                ["get_Properties"] = _ => CreateProperties(("FullPath", () => _directory + Path.DirectorySeparatorChar, null)),
                ["get_ConfigurationManager"] = _ => ShellObject.Create<ConfigurationManager>(new Dictionary<string, Func<object[], object>>
                {
                    ["get_ActiveConfiguration"] = _ => activeConfiguration,
                }),
                ["Save"] = _ =>
                {
                    Save();
                    return null;
                },
            });
            return project;
        }

        private ProjectItems CreateProjectItems(Item folder)
        {
            var items = folder.Children.Select(CreateProjectItem).Cast<object>().ToList();
            // Item here takes only a 1-based index, while the shell's ProjectItems.Item also takes
            // an item's name.
            return Shell.CreateCollection<ProjectItems>(items, new Dictionary<string, Func<object[], object>>
            {
                // AddFolder(name, kind): the folder on disk.
                ["AddFolder"] = a =>
                {
                    var item = Add(folder, new Item { Name = (string)a[0], FullPath = Path.Combine(folder.FullPath, (string)a[0]), IsFolder = true });
                    Directory.CreateDirectory(item.FullPath);
                    return CreateProjectItem(item);
                },
                // A file outside the project is linked; the project's own files are its already. A
                // folder holds one file of a name.
                ["AddFromFile"] = a =>
                {
                    var file = Path.GetFullPath((string)a[0]);
                    if (Child(folder, Path.GetFileName(file)) != null)
                        throw new IOException($"Cannot add the file '{Path.GetFileName(file)}'. There is already a linked file in this folder with the same name.");

                    var item = Add(folder, new Item { Name = Path.GetFileName(file), FullPath = file });
                    if (!file.StartsWith(_directory + Path.DirectorySeparatorChar))
                    {
                        item.Link = ProjectPath(folder) + "\\" + item.Name;
                        AddToProject(new XElement("Compile", new XAttribute("Include", Path.GetRelativePath(_directory, file).Replace(Path.DirectorySeparatorChar, '\\')), new XAttribute("Link", item.Link)));
                    }
                    return CreateProjectItem(item);
                },
                ["AddFromFileCopy"] = a =>
                {
                    var item = Add(folder, new Item { Name = Path.GetFileName((string)a[0]), FullPath = Path.Combine(folder.FullPath, Path.GetFileName((string)a[0])) });
                    File.Copy((string)a[0], item.FullPath, true);
                    return CreateProjectItem(item);
                },
            });
        }

        private ProjectItem CreateProjectItem(Item item)
        {
            // Close does nothing in this stub, while the shell's Document.Close closes the open
            // document.
            var document = ShellObject.Create<Document>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Path"] = _ => Path.GetDirectoryName(item.FullPath) + Path.DirectorySeparatorChar,
                ["Close"] = _ => null,
            });
            // Open returns null and opens nothing, while the shell's ProjectItem.Open returns the
            // window it opens. CustomTool gets no getter here, though the shell's CustomTool
            // property can be read.
            return ShellObject.Create<ProjectItem>(new Dictionary<string, Func<object[], object>>
            {
                ["get_Name"] = _ => item.Name,
                ["get_SubProject"] = _ => null,
                ["get_ProjectItems"] = _ => CreateProjectItems(item),
                ["get_Document"] = _ => document,
                ["Open"] = _ => null,
                ["get_Properties"] = _ => CreateProperties(
                    ("FullPath", () => item.IsFolder ? item.FullPath + Path.DirectorySeparatorChar : item.FullPath, null),
                    // The custom tool generates code from the file when it is built.
                    ("CustomTool", null, value => AddToProject(new XElement("EmbeddedResource", new XAttribute("Update", ProjectPath(item)), new XElement("Generator", value))))),
                // Removes the item and what the .csproj says of it; a file stays on disk.
                ["Remove"] = _ =>
                {
                    item.Parent.Children.Remove(item);
                    _document.Root.Elements("ItemGroup").Elements()
                             .Where(e => (string)e.Attribute("Link") == ProjectPath(item) || (string)e.Attribute("Update") == ProjectPath(item))
                             .Remove();
                    Save();
                    return null;
                },
            });
        }

        /// <summary>Properties by name, each with what reading it gives and what setting it does, where it has them.</summary>
        private static Properties CreateProperties(params (string Name, Func<object> Get, Action<object> Set)[] properties)
        {
            var all = properties.Select(p =>
            {
                var members = new Dictionary<string, Func<object[], object>>();
                if (p.Get != null)
                    members["get_Value"] = _ => p.Get();
                if (p.Set != null)
                    members["set_Value"] = a =>
                    {
                        p.Set(a[0]);
                        return null;
                    };
                return (object)ShellObject.Create<Property>(members);
            }).ToList();
            // Item finds a property only by name and casts its argument to string, while the
            // shell's Properties.Item also takes an index.
            return Shell.CreateCollection<Properties>(all, new Dictionary<string, Func<object[], object>>
            {
                ["Item"] = a => all[Array.FindIndex(properties, p => p.Name == (string)a[0])],
            });
        }
    }
}
