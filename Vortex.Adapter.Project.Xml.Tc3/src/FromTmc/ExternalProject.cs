/*
 * Presents a set of ExternalType objects as an IPlcProject, so code that consumes PLC projects can
 * read them. Enum types surface as declaration blocks and function-block/struct types as
 * implementation blocks. Each block is rebuilt on every read from the type's EmitDeclarations
 * text, wrapped in a small source item and tagged with the project's Namespace. The global
 * variable, struct, alias, program, union, declaration and reference collections come back empty.
 * Projects are made through Create, then receive their sibling projects through
 * InjectExternalProjects.
 */
using System.Collections.Generic;
using System.Linq;
using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;
using Vortex.Adapter.Project.Direct;

namespace Vortex.Adapter.Project.Xml.Tc3.FromTmc
{
    public class ExternalProject : IPlcProject
    {
        /// <summary>
        /// A declaration item carrying only a name and the emitted text; BlockType defers to
        /// DetermineBlockType on this item.
        /// </summary>
        protected class DeclarationSourceItem : ITcPlcDeclaration
        {
            public string Name { get; set; }
            public string Declaration { get; set; }
            public BlockTypeEnum BlockType()
            {
                return this.DetermineBlockType();
            }
        }

        /// <summary>
        /// An implementation item with an empty body and no methods or properties, so Declaration
        /// holds the whole source of the block.
        /// </summary>
        protected class ImplementationSourceItem : ITcPlcImplementation
        {
            public string Implementation => string.Empty;
            public TcPlcObjectPouMethod[] Method => new TcPlcObjectPouMethod[0];
            public PropertyType[] Property => new PropertyType[0];

            public string Name { get; set; }
            public string Declaration { get; set; }
            public BlockTypeEnum BlockType()
            {
                return this.DetermineBlockType();
            }
        }

        /// <summary>
        /// Starts as an empty list, so reading it before InjectExternalProjects gives no projects
        /// rather than null.
        /// </summary>
        public IEnumerable<IPlcProject> ExternalProjects { get; private set; } = new List<IPlcProject>();

        private ExternalProject()
        {
            
        }
        /// <summary>
        /// The only way to build an instance. The types sequence is stored as given and filtered
        /// again on each read of EnumBlocks or FunctionBlocks.
        /// </summary>
        public static ExternalProject Create(string projectName, string @namespace, IEnumerable<ExternalType> types)
        {
            return new ExternalProject()
            {
                Namespace = @namespace,
                Types = types,
                Name = projectName,
            };
        }

        public void AddOrUpdateConnectorProject(OutputProjectConfig config)
        {
        }

        public void GenerateLocalizationResources(OutputProjectConfig config,
            List<(string, string, string)> localizables)
        {
        }

        public void BuildOutputProject()
        {
        }

        public void InstallProjectLibraries()
        {
        }

        public string Namespace { get; private set; }
        public IEnumerable<ExternalType> Types { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// The explicit interface member returns the same value as the public Namespace property.
        /// </summary>
        string IPlcProject.Namespace => Namespace;

        public IEnumerable<IDeclarationBlock> GlobalVariableTables => new List<IDeclarationBlock>();
        public IEnumerable<IDeclarationBlock> StructBlocks => new List<IDeclarationBlock>();
        public IEnumerable<IDeclarationBlock> AliasBlocks => new List<IDeclarationBlock>();

        /// <summary>
        /// Each read builds new blocks, so emitted text follows the current state of the stored
        /// types.
        /// </summary>
        public IEnumerable<IDeclarationBlock> EnumBlocks => GetEnums();

        private IEnumerable<IDeclarationBlock> GetEnums()
        {
            // Filtering is by runtime type. An ExternalType that is neither an enumerator nor a
            // function block/struct appears in no block collection.
            var enums = Types.Where(p => p is EnumeratorExternalType);
            var blocks = new List<IDeclarationBlock>();
            foreach (var @enum in enums)
            {
                blocks.Add(new DeclarationBlock(new DeclarationSourceItem()
                {
                    Name = @enum.TypeName,
                    Declaration = @enum.EmitDeclarations()
                }, Namespace));
            }
            return blocks;
        }
        public IEnumerable<IImplementationBlock> ProgramBlocks => new List<IImplementationBlock>();
        public IEnumerable<IImplementationBlock> FunctionBlocks => GetFunctionBlocks();

        private IEnumerable<IImplementationBlock> GetFunctionBlocks()
        {
            // Each function block/struct becomes an ImplementationBlock whose declaration is the
            // FUNCTION_BLOCK header and VAR section.
            var functionBlocks = Types.Where(p => p is FunctionBlockOrStructExternalType);
            var blocks = new List<IImplementationBlock>();

            foreach (var functionBlock in functionBlocks)
            {
                blocks.Add(new ImplementationBlock(new ImplementationSourceItem()
                {
                    Name = functionBlock.TypeName,
                    Declaration = functionBlock.EmitDeclarations()
                }, Namespace));
            }

            return blocks;
        }
        public IEnumerable<IDeclarationBlock> DeclarationBlocks => GetDeclarationBlocks();

        private IEnumerable<IDeclarationBlock> GetDeclarationBlocks()
        {
            var blocks = new List<IDeclarationBlock>();
            return blocks;
        }

        public IEnumerable<IDeclarationBlock> UnionBlocks => new List<IImplementationBlock>();
        public IEnumerable<ControllerLibrary> References => new List<ControllerLibrary>();
        public string TwinProjectsOutputDir { get; }

        /// <summary>
        /// Replaces the sibling list rather than appending to it. TmcHandler passes every other
        /// project from the same file, leaving out this one.
        /// </summary>
        public virtual void InjectExternalProjects(IEnumerable<IPlcProject> externalProject)
        {
            ExternalProjects = externalProject;
        }

        
        public void GenerateControllerLibraryFromProject()
        {
        }
    }
}
