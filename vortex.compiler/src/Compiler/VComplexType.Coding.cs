using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Compiler
{
    /// <summary>
    /// What the builders ask of a type while they code it.
    /// </summary>
    public partial class VComplexType
    {
        /// <summary>
        /// The project type a member's type names: one of this project's types, or an unknown type.
        /// Null for a built-in type.
        /// </summary>
        public VComplexType GetVType(AstBuiltInOrQualified type)
        {
            var reference = type?.Qualified;
            if (reference == null) return null;

            var found = VProject?.Types.FirstOrDefault(t => t.TypeName == reference.Identifier
                && (string.IsNullOrEmpty(reference.Namespace) || reference.Namespace == DefaultNamespace));
            return found ?? CreateUnknownType(reference.Identifier, reference.Namespace ?? DefaultNamespace);
        }

        /// <summary>
        /// Parses the declarations when that has not been done yet.
        /// </summary>
        internal void ResolveAstNode() => Convert();

        /// <summary>
        /// Names of the properties the declaration adds with its attributes.
        /// </summary>
        public IEnumerable<string> AddPropertyAttributes =>
            AstNode?.AddPropertyAttributes?.Select(a => a.AddedPropertyName) ?? Enumerable.Empty<string>();
    }
}
