/*
 * Reads a PLC project file (an MSBuild-style XML document) and lists the source files named in its
 * Compile items. It deserializes each of those files into TcPlcObject instances and exposes them
 * as program, function block, struct, enum, union, alias and global variable blocks. Create makes
 * an instance, and RetrieveSource must then run before any block or project property is read. The
 * library support methods read or rewrite version, company, title and related entries in the first
 * PropertyGroup of the loaded document, and UpdateLibraryInfo saves the result back over the
 * project file.
 */
using System;
using System.IO;
using System.CodeDom;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections.Generic;

using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;


namespace Vortex.Adapter.Project.Direct
{
    // The project source is located in the environment. It therefore implements the implementation details of accessing the xml source file via direct methods.
    public class ProjectSource : IProjectSource
    {
        #region Properties

        public string ProjectFilePath { get; }
        public FileInfo ProjectFileInfo { get; }
        /// <summary>
        /// Directory that contains the project file; Compile include paths are resolved against it.
        /// </summary>
        public string ProjectRootDirectory => ProjectFileInfo.DirectoryName;
        public XDocument ProjectDocument { get; private set; }

        /// <summary>
        /// Every deserialized object, whatever its kind; Duts, Gvls and Pous hold only the Item of
        /// those objects whose Item has the matching type.
        /// </summary>
        public IList<TcPlcObject> PlcObjects { get; } = new List<TcPlcObject>();
        public IList<TcPlcObjectDut> Duts { get; private set; } = new List<TcPlcObjectDut>();
        public IList<TcPlcObjectGvl> Gvls { get; private set; } = new List<TcPlcObjectGvl>();
        public IList<TcPlcObjectPou> Pous { get; private set; } = new List<TcPlcObjectPou>();

        #endregion // Properties

        #region Construction

        // This class follows the isntance creation pattern. 
        // This means that the construction of a concrete variant must be restricted. The only way to do this in C# is the static creation method.

        private ProjectSource(string plcProjectFile)
        {
            // The path is only stored here; FileInfo does not check that the file exists, so a
            // missing project file surfaces when RetrieveSource loads the document.
            this.ProjectFilePath = plcProjectFile;
            this.ProjectFileInfo = new FileInfo(plcProjectFile);
        }

        public static ProjectSource Create(string plcProjectFile)
        {
            return new ProjectSource(plcProjectFile);
        }

        public ProjectSource RetrieveSource()
        {
            // The order matters: the next two steps read ProjectDocument, and
            // TransferFilesIntoDtos enumerates ProjectFiles, which stays null until
            // CreateProjectFileList assigns it.
            LoadDocument();
            RetrieveProjectProperties();
            CreateProjectFileList();

            TransferFilesIntoDtos();

            return this;
        }
        #endregion // Construction

        #region Public Methods

        public PlcProject CreatePlcProject(DirectSolution solution)
        {
            return new PlcProject(this, solution);
        }

        #endregion // Methods

        #region Implementation
        /// <summary>
        /// Each listed file is deserialized as a whole TcPlcObject and added in file-list order. A
        /// listed file that does not exist throws FileNotFoundException at that point, and objects
        /// read from earlier files stay in the lists.
        /// </summary>
        private void TransferFilesIntoDtos()
        {
            // first read all the project files via a type-unspecific xml serializer
            foreach(var file in ProjectFiles)
            {
                if(File.Exists(file))
                {
                    using (var reader = new StreamReader(file))
                    {
                        var serializer = new XmlSerializer(typeof(TcPlcObject));
                        var plcObject = serializer.Deserialize(reader) as TcPlcObject;

                        // add to base list
                        PlcObjects.Add(plcObject);

                        // specifically sort the objects
                        switch (plcObject.Item)
                        {
                            case TcPlcObjectDut tcPlcObjectDut:
                                Duts.Add(tcPlcObjectDut);
                                break;

                            case TcPlcObjectGvl tcPlcObjectGvl:
                                Gvls.Add(tcPlcObjectGvl);
                                break;

                            case TcPlcObjectPou tcPlcObjectPou:
                                Pous.Add(tcPlcObjectPou);
                                break;
                        }
                    }
                }
                else
                {
                    throw new FileNotFoundException($"File '{file}' is contained in the project but does not exist in the file system. Save the project and try again and check that the file exists.", file);
                }
            }
        }
        private void LoadDocument()
        {
            this.ProjectDocument = XDocument.Load(ProjectFilePath);
        }

        /// <summary>
        /// Takes the first Name element found under any PropertyGroup, so the project must contain
        /// one: with none, FirstOrDefault returns null and reading Value throws. DefaultNamespace
        /// may be missing and is read null-safely.
        /// </summary>
        private void RetrieveProjectProperties()
        {
            // name attribute
            this.Name = ProjectDocument.Root.Descendants(GetXName("PropertyGroup"))
                                            .Descendants(GetXName("Name"))
                                            .FirstOrDefault().Value;

            // namespace attribute  - default directory name optional?
            this.Namespace = ProjectDocument.Root.Descendants(GetXName("PropertyGroup"))
                                                .Descendants(GetXName("DefaultNamespace"))
                                                .FirstOrDefault()?.Value;

            // For example, a DefaultNamespace of "  ", or no DefaultNamespace element at all,
            // leaves the project name as the namespace and logs a warning, so the blocks built
            // later receive that name.
            if (string.IsNullOrEmpty(this.Namespace) || string.IsNullOrWhiteSpace(this.Namespace))
            {
                this.Namespace = this.Name;
                Reporter.Instance.Logger.Warning($"Project '{this.Name}' has no namespace defined. Namespace defaults to project name.");
            }
        }

        /// <summary>
        /// Names used when reading Name, Namespace and Compile items are qualified with this fixed
        /// MSBuild 2003 namespace, so a root in another default namespace yields no matches here.
        /// The library support methods use the root's own default namespace instead.
        /// </summary>
        private XName GetXName(string name)
        {
            return XName.Get(name, "http://schemas.microsoft.com/developer/msbuild/2003");
        }

        /// <summary>
        /// Each Compile element's Include attribute is converted by DirectSolution.ToLocalPath and
        /// combined with ProjectRootDirectory; Compile elements without an Include attribute are
        /// skipped.
        /// </summary>
        private void CreateProjectFileList()
        {
            //scan projext Compile nodes for file names and create FileInfo objects from their to document root path

            var compiles = ProjectDocument.Root.Descendants(GetXName("ItemGroup"))
                                                .Descendants(GetXName("Compile"))
                                                .Select(p => p?.Attribute("Include")?.Value)
                                                .Where(p => p != null)
                                                .Select(p => Path.Combine(ProjectRootDirectory, DirectSolution.ToLocalPath(p)))
                                                ;
            

            // The query is deferred, so it is evaluated again, path conversion included, each time
            // ProjectFiles is enumerated.
            ProjectFiles = compiles;
        }

        public IEnumerable<String> ProjectFiles { get; private set; }
        #endregion //Implementation


        #region IPropertySource Members

        public string Name { get; private set; }
        public string Namespace { get; private set; }

        public IEnumerable<IImplementationBlock> ProgramBlocks
        {
            get
            {
                // Programs are taken from PlcObjects rather than Pous, keeping objects whose Item
                // is a POU of PROGRAM block type. Like the other block getters, it builds new
                // wrapper blocks with the current Namespace on every access.
                return PlcObjects.ToList().FindAll(p => 
                    (p.Item is TcPlcObjectPou pouItem) && 
                    (p.Item as TcPlcObjectPou).BlockType() == BlockTypeEnum.PROGRAM).ConvertAll(p => 
                    new ImplementationBlock(p.Item as TcPlcObjectPou,Namespace));
            }
        }

        public IEnumerable<IDeclarationBlock> StructBlocks
        {
            get
            {
                // Struct, enum, union and alias blocks are all drawn from Duts and differ only in
                // the BlockType value compared against.
                return Duts.ToList().FindAll(p => 
                    (p !=null) && 
                    p.BlockType() == BlockTypeEnum.STRUCT).ConvertAll(p =>
                    new DeclarationBlock(p,Namespace));
            }
        }
        public IEnumerable<IDeclarationBlock> EnumBlocks
        {
            get
            {
                return Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.ENUM).ConvertAll(p =>
                    new DeclarationBlock(p, Namespace));
            }
        }
        public IEnumerable<IDeclarationBlock> UnionBlocks
        {
            get
            {
                return Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.UNION).ConvertAll(p =>
                    new DeclarationBlock(p, Namespace));
            }
        }
        public IEnumerable<IDeclarationBlock> AliasBlocks
        {
            get
            {
                return Duts.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.ALIAS).ConvertAll(p =>
                    new DeclarationBlock(p, Namespace));
            }
        }
        public IEnumerable<IDeclarationBlock> GlobalVariableTables
        {
            get
            {
                // Every global variable list becomes a declaration block, with no block type
                // filter.
                return Gvls.ToList().FindAll(p => p != null).ConvertAll(p =>
                    new DeclarationBlock(p, Namespace));
            }
        }

        public IEnumerable<IImplementationBlock> FunctionBlocks
        {
            get
            {
                // Unlike ProgramBlocks, function blocks are filtered from Pous.
                return Pous.ToList().FindAll(p => p != null && p.BlockType() == BlockTypeEnum.FUNCTION_BLOCK).ConvertAll(p =>
                    new ImplementationBlock(p, Namespace));
            }
        }
        #endregion //IPropertySource Members


        #region Library Support

        public string GetPlcProjectVersionInfo()
        {
            // Each of these getters sets the root xmlns attribute on the shared in-memory
            // ProjectDocument before reading, so the document is changed even when nothing is
            // saved.
            var doc = ProjectDocument;
            var ns = doc.Root.GetDefaultNamespace();
            doc.Root.SetAttributeValue("xmlns", ns);   // prevents writing empty ns attribute for the root node
            var pg = doc.Root.Element(XName.Get("PropertyGroup",ns.NamespaceName));

            if (pg.Descendants(XName.Get("ProjectVersion", ns.NamespaceName)).Any())
            {
                return pg.Element(XName.Get("ProjectVersion", ns.NamespaceName)).Value;
            }
            else
            {
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Falls back to Constants.VortexCompanyName when the first PropertyGroup has no Company.
        /// </summary>
        public string GetPlcCompanyInfo()
        {
            var doc = ProjectDocument;
            var ns = doc.Root.GetDefaultNamespace();
            doc.Root.SetAttributeValue("xmlns", ns);   // prevents writing empty ns attribute for the root node
            var pg = doc.Root.Element(XName.Get("PropertyGroup", ns.NamespaceName));

            if (pg.Descendants(XName.Get("Company", ns.NamespaceName)).Any())
            {
                return pg.Element(XName.Get("Company", ns.NamespaceName)).Value;
            }
            else
            {
                return Constants.VortexCompanyName;
            }
        }

        /// <summary>
        /// Falls back to the project Name read by RetrieveProjectProperties, so RetrieveSource must
        /// have run for that fallback to be set.
        /// </summary>
        public string GetPlcTitleInfo()
        {
            var doc = ProjectDocument;
            var ns = doc.Root.GetDefaultNamespace();
            doc.Root.SetAttributeValue("xmlns", ns);   // prevents writing empty ns attribute for the root node
            var pg = doc.Root.Element(XName.Get("PropertyGroup", ns.NamespaceName));

            if (pg.Descendants(XName.Get("Title", ns.NamespaceName)).Any())
            {
                return pg.Element(XName.Get("Title", ns.NamespaceName)).Value;
            }
            else
            {
                return Name;
            }

        }

        /// <summary>
        /// Placeholder falls back to Name as well, in the same way as the title.
        /// </summary>
        public string GetPlcPlaceholderInfo()
        {
            var doc = ProjectDocument;
            var ns = doc.Root.GetDefaultNamespace();
            doc.Root.SetAttributeValue("xmlns", ns);   // prevents writing empty ns attribute for the root node
            var pg = doc.Root.Element(XName.Get("PropertyGroup", ns.NamespaceName));

            if (pg.Descendants(XName.Get("Placeholder", ns.NamespaceName)).Any())
            {
                return pg.Element(XName.Get("Placeholder", ns.NamespaceName)).Value;
            }
            else
            {
                return Name;
            }
        }

        /// <summary>
        /// Writes the version and company, sets both DefaultNamespace and Title to libraryName, and
        /// sets Released to "true". Any missing element is created at the end of the first
        /// PropertyGroup, and the project file is then overwritten. The Name and Namespace already
        /// held by this instance are not refreshed.
        /// </summary>
        public void UpdateLibraryInfo(string version, string libraryName, string company)
        {
            Reporter.Instance.Logger.Information($"Updating version info of project '{libraryName}' to version '{version}({company})'  ({ProjectFileInfo.FullName})");
            
            var doc = ProjectDocument;
            var ns = doc.Root.GetDefaultNamespace();
            doc.Root.SetAttributeValue("xmlns", ns);   // prevents writing empty ns attribute for the root node
            var pg = doc.Root.Element(XName.Get("PropertyGroup",ns.NamespaceName));

            // update version info
            if (pg.Descendants(XName.Get("ProjectVersion", ns.NamespaceName)).Any())
            {
                pg.Element(XName.Get("ProjectVersion",ns.NamespaceName)).Value = version;
            }
            else
            {
                // New elements use the root's default namespace, so they match the lookups made by
                // the getters above.
                pg.Add(new XElement(ns + "ProjectVersion", version));
            }

            // update company
            if (pg.Descendants(XName.Get("Company", ns.NamespaceName)).Any())
            {
                pg.Element(XName.Get("Company", ns.NamespaceName)).Value = company;
            }
            else
            {
                pg.Add(new XElement(ns + "Company", (company)));
            }

            // update default namespace
            if (pg.Descendants(XName.Get("DefaultNamespace", ns.NamespaceName)).Any())
            {
                pg.Element(XName.Get("DefaultNamespace", ns.NamespaceName)).Value = libraryName;
            }
            else
            {
                pg.Add(new XElement(ns + "DefaultNamespace", libraryName));
            }

            // update title
            if (pg.Descendants(XName.Get("Title", ns.NamespaceName)).Any())
            {
                pg.Element(XName.Get("Title", ns.NamespaceName)).Value = libraryName;
            }
            else
            {
                pg.Add(new XElement(ns + "Title", libraryName));
            }

            // update "make library"
            if (pg.Descendants(XName.Get("Released", ns.NamespaceName)).Any())
            {
                pg.Element(XName.Get("Released", ns.NamespaceName)).Value = "true";
            }
            else
            {
                pg.Add(new XElement(ns + "Released", libraryName));
                pg.Element(XName.Get("Released", ns.NamespaceName)).Value = "true";
            }

            // Saving writes the whole in-memory document, including the xmlns attribute set above.
            doc.Save(ProjectFileInfo.FullName);
        }

        
        #endregion // Library Support
    }
}
