/*
 * Holds a single, non-dotted name taken from the text of the one IDENTIFIER child of its parse
 * node.
 */
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public class AstNotQualifiedIdentifier : AstNodeBase
    {
        private string typeIdentifier;
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            ParseTreeNodeList list = GetChildNodes(treeNode);
            // Only the child whose term is IDENTIFIER is read; other children are ignored.
            TypeIdentifier = GetText(GetTheOnlyNode(list, node => node.Term.Name == base.MyGrammar.IDENTIFIER.Name).Token);
        }



        public string TypeIdentifier
        {
            get { return typeIdentifier; }

            private set { typeIdentifier = value; }
        }

    }

}
