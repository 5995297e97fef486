using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// The type of a variable or return value: a built-in type or a (dotted) type name.
    /// </summary>
    public partial class AstBuiltInOrQualified : AstNodeBase
    {
        public bool IsBuiltIn => BuiltIn != null;

        public AstBuiltInTypeNode BuiltIn { get; private set; }

        /// <summary>
        /// Null for a type name.
        /// </summary>
        public string BuiltInTypeName => BuiltIn?.TypeName;

        /// <summary>
        /// Null for a built-in type.
        /// </summary>
        public AstQualifiedIdentifier Qualified { get; private set; }

        /// <summary>
        /// The type as written in the PLC: INT, or Lib.ST_Point.
        /// </summary>
        public string PlcTypeName => IsBuiltIn ? BuiltInTypeName : Qualified?.QualifiedName;

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            BuiltIn = treeNode.ChildNodes[0].AstNode as AstBuiltInTypeNode;
            Qualified = treeNode.ChildNodes[0].AstNode as AstQualifiedIdentifier;
        }
    }
}
