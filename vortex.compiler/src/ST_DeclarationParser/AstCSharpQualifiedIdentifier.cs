/*
 * Splits a dotted C# name into a namespace and a final identifier and rejoins them on demand. For
 * the tokens a, b and C, InitMe sets Namespace to "a.b" and Identifier to "C", and FullyQualified
 * gives "a.b.C". The factory sets only Identifier, so FullyQualified then equals it.
 */
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using vortex.compiler.Helper;
using Irony.Parsing;

namespace vortex.compiler.ST_DeclarationParser
{
    public class AstCSharpQualifiedIdentifier : AstNodeBase
    {
        public string Namespace { get; private set; }

        public string Identifier { get; private set; }

        public string FullyQualified => string.IsNullOrEmpty(Namespace) ? Identifier : $"{Namespace}.{Identifier}";

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            var allNodes = treeNode.ChildNodes;

            int i = 0;
            // The loop stops before the last child, which is kept as the identifier; a single
            // child leaves Namespace null.
            while (i < allNodes.Count - 1)
            {
                Namespace = string.IsNullOrEmpty(Namespace) ?
                    allNodes[i].Token.ValueString :
                    $"{Namespace}.{allNodes[i].Token.ValueString}";

                i += 1;
            }

            Identifier = allNodes[allNodes.Count - 1].Token.ValueString;
        }

        public static AstCSharpQualifiedIdentifier CSharpQualifiedIdentifierFactory(string identifier) =>
            new AstCSharpQualifiedIdentifier { Identifier = identifier };
    }
}
