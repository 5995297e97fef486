using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Parser.Ast;
using vortex.compiler.SourceProvider;

namespace vortex.compiler.Compiler
{
    /// <summary>
    /// A PLC project as the compiler sees it: its name, default namespace and types.
    /// </summary>
    public partial class VProject
    {
        private readonly List<VComplexType> types = new List<VComplexType>();

        public VProject(string projectName, string defaultNamespace)
        {
            ProjectName = projectName;
            DefaultNamespace = defaultNamespace;
        }

        public string ProjectName { get; private set; }

        public string DefaultNamespace { get; private set; }

        public UnitHealth ProjectHealth { get; set; }

        public IEnumerable<VComplexType> Types => types;

        /// <summary>
        /// A type of the same name is replaced by one made from the new source.
        /// </summary>
        public VComplexType UpdateOrAddVType(SType source)
        {
            types.RemoveAll(t => t.TypeName == source.Name);
            var type = new VComplexType(source, this);
            types.Add(type);
            return type;
        }

        /// <summary>
        /// The type named after EXTENDS: one of this project's types, or an unknown type when the
        /// project has none of that name. Null when nothing is extended.
        /// </summary>
        public VComplexType GetExtendingType(AstExtending extending)
        {
            var reference = extending?.Reference;
            if (reference == null) return null;

            var type = types.FirstOrDefault(t => t.TypeName == reference.Identifier
                && (string.IsNullOrEmpty(reference.Namespace) || reference.Namespace == DefaultNamespace));
            return type ?? VComplexType.CreateUnknownType(reference.Identifier, reference.Namespace ?? DefaultNamespace);
        }
    }
}
