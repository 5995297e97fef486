/*
 * Builds a serializable project source whose blocks hold only a name and declaration text. A
 * project is loaded from a JSON file through Retrieve, copied from a ProjectSource through one
 * Factory overload, or created empty with placeholder names through the other. The constructor
 * starts every block collection as an empty list, so any collection these paths leave unset stays
 * empty rather than null. The metadata getters return fixed strings rather than reading anything
 * from the project.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Vortex.Adapter.Project.Direct
{
    /// <summary>
    /// Declaration block that carries a name, its declaration text and an optionally assigned set
    /// of mirror files.
    /// </summary>
    public class PseudoDeclarationBlock : IDeclarationBlock
    {
        /// <summary>
        /// Declaration text comes before the name, the reverse of the property order; callers in
        /// this file pass p.DeclarationText first, then p.Name.
        /// </summary>
        public PseudoDeclarationBlock(string declarationText, string name)
        {
            Name = name;
            DeclarationText = declarationText;
        }

        public string Name { get; private set; }

        public string DeclarationText { get; private set; }

        /// <summary>
        /// Stays null unless assigned; neither factory sets it.
        /// </summary>
        public IEnumerable<string> MirrorFiles { get; set; }
    }

    public class PseudoProjectSource : IProjectSource
    {
        public PseudoProjectSource()
        {
            // Any block kind that a factory initializer or the JSON leaves out keeps this empty
            // list.
            AliasBlocks = new List<PseudoDeclarationBlock>();
            EnumBlocks = new List<PseudoDeclarationBlock>();
            FunctionBlocks = new List<PseudoImplementationBlock>();
            GlobalVariableTables = new List<PseudoDeclarationBlock>();
            ProgramBlocks = new List<PseudoImplementationBlock>();
            StructBlocks = new List<PseudoDeclarationBlock>();
            UnionBlocks = new List<PseudoDeclarationBlock>();
        }

        /// <summary>
        /// Reads the whole file at path as JSON and maps it onto a new PseudoProjectSource; the
        /// using block disposes the reader when deserialization ends or throws.
        /// </summary>
        public static IProjectSource Retrieve(string path)
        {
            using (var reader = new JsonTextReader(new System.IO.StreamReader(path)))
            {
                var serializer = JsonSerializer.Create(new JsonSerializerSettings { Formatting = Formatting.Indented });
                return serializer.Deserialize<PseudoProjectSource>(reader);
            }
        }

        /// <summary>
        /// Copies the name, the namespace and each block's name and declaration text into new
        /// lists, so later changes to the source collections do not show here. GlobalVariableTables
        /// is not copied and keeps the constructor's empty list. Each source block collection must
        /// be non-null, because Select is called on it.
        /// </summary>
        public static PseudoProjectSource Factory(ProjectSource source)
        {
            return new PseudoProjectSource()
            {
                Name = source.Name,
                Namespace = source.Namespace,
                AliasBlocks = source.AliasBlocks.Select(p => new PseudoDeclarationBlock(p.DeclarationText, p.Name)).ToList(),
                EnumBlocks = source.EnumBlocks.Select(p => new PseudoDeclarationBlock(p.DeclarationText, p.Name)).ToList(),
                FunctionBlocks = source.FunctionBlocks.Select(p => new PseudoImplementationBlock(p.DeclarationText, p.Name)).ToList(),
                ProgramBlocks = source.ProgramBlocks.Select(p => new PseudoImplementationBlock(p.DeclarationText, p.Name)).ToList(),
                StructBlocks = source.StructBlocks.Select(p => new PseudoDeclarationBlock(p.DeclarationText, p.Name)).ToList(),
                UnionBlocks = source.UnionBlocks.Select(p => new PseudoDeclarationBlock(p.DeclarationText, p.Name)).ToList()
            };
        }

        /// <summary>
        /// Produces an empty project with placeholder name and namespace; GlobalVariableTables
        /// again comes from the constructor.
        /// </summary>
        public static PseudoProjectSource Factory()
        {
            return new PseudoProjectSource()
            {
                Name = "___dummy___",
                Namespace = "___dummy___",
                AliasBlocks = new List<PseudoDeclarationBlock>(),
                EnumBlocks = new List<PseudoDeclarationBlock>(),
                FunctionBlocks = new List<PseudoImplementationBlock>(),
                ProgramBlocks = new List<PseudoImplementationBlock>(),
                StructBlocks = new List<PseudoDeclarationBlock>(),
                UnionBlocks = new List<PseudoDeclarationBlock>()
            };
        }

        public IEnumerable<IDeclarationBlock> AliasBlocks { get; set; }

        public IEnumerable<IDeclarationBlock> EnumBlocks { get; set; }

        public IEnumerable<IImplementationBlock> FunctionBlocks { get; set; }

        public IEnumerable<IDeclarationBlock> GlobalVariableTables { get; set; }

        public string Name { get; set; }

        public string Namespace { get; set; }

        public IEnumerable<IImplementationBlock> ProgramBlocks { get; set; }

        public IEnumerable<IDeclarationBlock> StructBlocks { get; set; }

        public IEnumerable<IDeclarationBlock> UnionBlocks { get; set; }

        /// <summary>
        /// This getter and the three after it return constant strings and ignore the project's
        /// contents.
        /// </summary>
        public string GetPlcProjectVersionInfo()
        {
            return "0.0.0.0";
        }

        public string GetPlcCompanyInfo()
        {
            return "Pseudo.Library";
        }

        public string GetPlcPlaceholderInfo()
        {
            return "Pseudo.Library.Placeholder";
        }

        public string GetPlcTitleInfo()
        {
            return "Pseudo.Library.Title";
        }
    }
}
