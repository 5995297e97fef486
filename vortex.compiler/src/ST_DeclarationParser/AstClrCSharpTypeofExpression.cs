/*
 * Holds the qualified identifier named inside a C# typeof expression; AstClrAttributeArgument
 * reads its FullyQualified name to build the typeof text.
 */
using Irony.Parsing;

using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.ST_DeclarationParser
{
    public class AstClrCSharpTypeofExpression : AstNodeBase
    {
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // The as-cast leaves the property null if the single child node is not a qualified
            // identifier.
            ArgumentIdentifier = treeNode
                .GetTheOnlyNode(Nonterminals.CSharpQualifiedIdentifier.Name)
                .AstNode as AstCSharpQualifiedIdentifier;
        }

        public AstCSharpQualifiedIdentifier ArgumentIdentifier { get; private set; }
    }
}
