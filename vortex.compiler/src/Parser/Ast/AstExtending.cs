using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// The EXTENDS clause; Reference is null when the block extends nothing.
    /// </summary>
    public class AstExtending : AstNodeBase
    {
        public AstQualifiedIdentifier Reference { get; private set; }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            Reference = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.QUALIFIED_IDENTIFIER.Name)?.AstNode as AstQualifiedIdentifier;
        }
    }
}
