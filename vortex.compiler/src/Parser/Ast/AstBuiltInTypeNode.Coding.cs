using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstBuiltInTypeNode
    {
        /// <summary>
        /// A built-in type that is not written in the source, e.g. the INT an enumeration stands on.
        /// </summary>
        internal static AstBuiltInTypeNode Create(string typeName) => new AstBuiltInTypeNode { TypeName = typeName };
    }
}
