/*
 * Stores in AttribValue the value string of the single string literal node under this attribute's
 * parse tree node.
 */
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;


namespace vortex.compiler.ST_DeclarationParser
{
    public class AstCodeSysAttribute : AstNodeBase
    {
        protected override void InitMe(DefaultAstContext context, Irony.Parsing.ParseTreeNode treeNode)
        {
            AttribValue = treeNode
                .GetTheOnlyNode(Nonterminals.STRING_LITERAL.Name)
                .Token.ValueString;
        }

        public string AttribValue { get; private set; }
    }
}
