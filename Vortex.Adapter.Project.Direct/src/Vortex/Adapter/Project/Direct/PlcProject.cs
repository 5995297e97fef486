/*
 * Wraps a PLC project source behind IPlcProject. Block lists, name and namespace come straight
 * from the source, references are read lazily from the twin project, and library output files are
 * written to a configured directory. Projects made with a solution also get a TwinProject and an
 * AutomationProject. Projects made from a pseudo source hold only the source, so the members that
 * use Twin or Automation return null or empty, or do nothing. AddOrUpdateConnectorProject stores
 * the output configuration before it generates the library files and updates the connector
 * project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Newtonsoft.Json;


namespace Vortex.Adapter.Project.Direct
{
    public class PlcProject : IPlcProject
    {
        /// <summary>
        /// Null when Twin is null, as it is for projects built from a pseudo source.
        /// </summary>
        public string TwinProjectsOutputDir { get { return  Twin?.ProjectFileInfo.Directory.FullName; } }


        public readonly IProjectSource     Source;
        public readonly DirectSolution     Solution;
        public readonly TwinProject        Twin;
        internal readonly AutomationProject Automation;
        private OutputProjectConfig OutputConfig;


        /// <summary>
        /// Source is assigned first because Name, passed to AutomationProject.Create, reads it.
        /// Twin is created from this instance while Automation is still null.
        /// </summary>
        internal PlcProject(IProjectSource source, DirectSolution solution)
        {
            Source      = source;
            Solution    = solution;
            Twin        = TwinProject.Create(this)
                                     .RetrieveProject();
            Automation  = AutomationProject.Create(Name);
        }

        /// <summary>
        /// Leaves Solution, Twin and Automation null.
        /// </summary>
        private PlcProject(IProjectSource source)
        {
            Source = source;
        }


        /// <summary>
        /// Returns null for a null source instead of throwing.
        /// </summary>
        public static PlcProject FactoryFromPseudoSource(IProjectSource source)
        {
            return source == null ? null : new PlcProject(source);
        }


        #region IPlcProject Implementation

        public string                           Name                 => Source.Name;
        /// <summary>
        /// Falls back to the project name when the source namespace is null, empty or only
        /// whitespace.
        /// </summary>
        public string                           Namespace            => string.IsNullOrEmpty(Source.Namespace) || string.IsNullOrWhiteSpace(Source.Namespace) 
                                                                        ? Source.Name 
                                                                        : Source.Namespace;
        public IEnumerable<IDeclarationBlock>   GlobalVariableTables => Source.GlobalVariableTables;
        public IEnumerable<IDeclarationBlock>   StructBlocks         => Source.StructBlocks;
        public IEnumerable<IDeclarationBlock>   EnumBlocks           => Source.EnumBlocks;
        public IEnumerable<IImplementationBlock> ProgramBlocks        => Source.ProgramBlocks;
        public IEnumerable<IImplementationBlock> FunctionBlocks       => Source.FunctionBlocks;
        
        public IEnumerable<IDeclarationBlock>   DeclarationBlocks   => GetDeclarationBlocks;
        
        public IEnumerable<IDeclarationBlock> UnionBlocks                 => Source.UnionBlocks;
        public IEnumerable<IDeclarationBlock> AliasBlocks                 => Source.AliasBlocks;

        /// <summary>
        /// Null means not yet loaded; the References getter fills it on the first read.
        /// </summary>
        private IEnumerable<ControllerLibrary> _references { get; set; }

        public IEnumerable<ControllerLibrary> References
        {
            get
            {
                // Loaded once and then cached. Assigning null through the setter makes the next
                // read load again. Without a twin project the result is an empty list.
                if (_references == null)
                    _references =  Twin != null ? Twin.RetrieveReferences() : new List<ControllerLibrary>();

                return _references;
            }
            set
            {
                _references = value;
            }
        }

        /// <summary>
        /// A new empty list on every read.
        /// </summary>
        public IEnumerable<IPlcProject>         ExternalProjects     => new List<IPlcProject>();


        private IEnumerable<IDeclarationBlock> GetDeclarationBlocks
        {
            get
            {
                // A new list is built on every read, so changes in the source show up on the next
                // access.
                var list = new List<IDeclarationBlock>();
                
                list.AddRange(GlobalVariableTables);
                list.AddRange(StructBlocks);
                list.AddRange(UnionBlocks);
                list.AddRange(ProgramBlocks);
                list.AddRange(FunctionBlocks);
                list.AddRange(EnumBlocks);
                
                return list;
            }
        }


        public void AddOrUpdateConnectorProject(OutputProjectConfig config)
        {
            // The config must be stored first, because GenerateControllerLibraryFromProject
            // returns early while OutputConfig is null.
            OutputConfig = config;
            GenerateControllerLibraryFromProject();
            Twin?.UpdateConnectorProject(config);
        }

        public void BuildOutputProject()
        {
        }

        public void GenerateLocalizationResources(OutputProjectConfig config, List<(string, string, string)> localizables)
        {
            Twin?.GenerateLocalization(config, localizables);
        }

        public void InjectExternalProjects(IEnumerable<IPlcProject> externalProjects)
        {
        }

        public void InstallProjectLibraries()
        {
            // Does nothing when Automation is null, as for pseudo-source projects.
            Automation?.ProjectLibraryManager.AddLibraries(this);
        }
        #endregion
        
        
        /// <summary>
        /// Collects three-part entries from two places in the project XML: the Include attributes
        /// in library reference item groups and the Resolution text of placeholder resolutions. A
        /// source that is not a ProjectSource, or has no document, gives an empty list. An
        /// exception while parsing is logged as a warning, and the entries gathered so far are
        /// returned.
        /// </summary>
        public IEnumerable<(string library, string version, string vendor)> GetPlcReferences()
        {
            var result = new List<(string, string, string)>();

            try
            {
                XDocument projectXDocument = (Source as ProjectSource)?.ProjectDocument;

                if (projectXDocument == null)
                    return new List<(string, string, string)>();
                var ns = projectXDocument.Root.GetDefaultNamespace();

                // Writes the default namespace back onto the root as an explicit xmlns attribute;
                // this changes the source's own document.
                projectXDocument.Root.SetAttributeValue(XName.Get("xmlns"), ns);

                // Element names are qualified with the default namespace; without it no ItemGroup
                // would match.
                var itemGroups = projectXDocument.Root.Elements(XName.Get("ItemGroup", ns.NamespaceName));

                // Takes every child of any ItemGroup that holds a LibraryReference, not only the
                // LibraryReference elements. An Include of fewer than three comma-separated parts
                // is skipped.
                var libRefs = itemGroups.Where(a => a.Elements(XName.Get("LibraryReference", ns.NamespaceName)).Any()).Elements();
                foreach (var lib in libRefs)
                {
                    var value = lib.Attribute("Include")?.Value;
                    if (value != null)
                    {
                        var vals = value.Split(',');
                        if (vals.Length > 2)
                            result.Add((vals[0].Trim(), vals[1].Trim(), vals[2].Trim()));
                    }
                }

                // Each child of a placeholder item group is searched for a Resolution element;
                // children without one are skipped.
                var resolutions = itemGroups.Where(a => a.Elements(XName.Get("PlaceholderResolution", ns.NamespaceName)).Any()).Elements();
                foreach (var resolution in resolutions)
                {
                    var element = resolution.Element(XName.Get("Resolution", ns.NamespaceName));
                    if (element != null)
                    {
                        // Example: "A, B (C)" splits into "A", " B ", "C" and "", so the added
                        // entry is ("A", "B", "C"). The third part is the text between the first
                        // '(' and the first ')'.
                        var res = element.Value.Split(',','(',')');

                        // Without a ')' the Substring length is negative and it throws, so the
                        // catch below logs a warning and ends the read. Without a '(' the text
                        // from the start up to ')' is taken.
                        int startIndex = element.Value.IndexOf('(') + 1;
                        int endIndex = element.Value.IndexOf(')');

                        var libVersion = element.Value.Substring(startIndex, endIndex - startIndex);

                        result.Add((res[0].Trim(), res[1].Trim(), libVersion.Trim()));
                    }
                }
            }
            catch (Exception ex)
            {
                Reporter.Instance.Logger.Warning($"There was a problem reading the library references of the project '{Name}'.\n{ex}");
            }

            return result;
        }

        /// <summary>
        /// Writes the library output for a real project: four .info text files, then a library
        /// through the automation project, then a JSON copy of the source named after the project
        /// with an .lbz extension. Writes nothing when there is no output config, twin, automation
        /// project or ProjectSource.
        /// </summary>
        public void GenerateControllerLibraryFromProject()
        {
            var prSource = Source as ProjectSource;
            
            if (OutputConfig == null || Twin == null || Automation == null || prSource == null)
                return;


            string assemblyVer  = Twin.GetAssemblyVersion();
            string plcProjectVer = prSource.GetPlcProjectVersionInfo();

            // A mismatch is only logged. The exception is thrown and caught at once, so generation
            // continues and the PLC project version is still written to version.info.
            if (assemblyVer != plcProjectVer)
            {
                try
                {
                    throw new TwinAssemblyAndPlcProjectVersionsDoNotMatchException("Twin assembly version (" + assemblyVer +
                                                                                    ") and plc project version (" + plcProjectVer +
                                                                                    ") do not match. You need to adjust the version of the plc project manually. " +
                                                                                    "Project property tab version.");
                }
                catch (Exception e)
                {
                    Reporter.Instance.Logger.Warning(e.Message);
                }
            }

            // File.Create replaces any existing file, so each run overwrites the four .info files.
            using (StreamWriter versionSw = new StreamWriter(File.Create(Path.Combine(OutputConfig.LibraryOutputDirectory, "version.info"))))
            {
                versionSw.Write(plcProjectVer);
            }

            using (StreamWriter companySw = new StreamWriter(File.Create(Path.Combine(OutputConfig.LibraryOutputDirectory, "company.info"))))
            {
                companySw.Write(prSource.GetPlcCompanyInfo());
            }

            using (StreamWriter placeholderSw = new StreamWriter(File.Create(Path.Combine(OutputConfig.LibraryOutputDirectory, "placeholder.info"))))
            {
                placeholderSw.Write(prSource.GetPlcPlaceholderInfo());
            }

            using (StreamWriter titleSw = new StreamWriter(File.Create(Path.Combine(OutputConfig.LibraryOutputDirectory, "title.info"))))
            {
                titleSw.Write(prSource.GetPlcTitleInfo());
            }
            
            
            
            // The library path is a subfolder named after the project inside the output directory.
            // Automation is not null here because of the guard above.
            var libCreated = Automation?.LibraryEmitter.CreateLibrary(Name, Path.Combine(OutputConfig.LibraryOutputDirectory, Name), assemblyVer, plcProjectVer);
            
            if (libCreated.Value)
            {
                // Written only when CreateLibrary reports success. It holds the result of
                // PseudoProjectSource.Factory serialized as indented JSON.
                using (JsonTextWriter writer = new JsonTextWriter(new StreamWriter(Path.Combine(OutputConfig.LibraryOutputDirectory, Name + ".lbz"))))
                {
                    var serializer = JsonSerializer.Create(new JsonSerializerSettings() {Formatting = Formatting.Indented});


                    var src = PseudoProjectSource.Factory(Source as ProjectSource);
                    serializer.Serialize(writer, src);
                }
            }
        }
        
    }
}
