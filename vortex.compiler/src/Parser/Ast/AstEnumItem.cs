/*
 * Reads an enumeration item's parse node into its name, its optional value token and its
 * documentation text.
 */
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// One enumeration item. Value is the number written after :=, or null.
    /// </summary>
    public class AstEnumItem : AstNodeBase
    {
        public string Identifier { get; private set; }

        /// <summary>
        /// Holds the token's value as the scanner produced it, not as a string.
        /// </summary>
        public dynamic Value { get; private set; }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            Identifier = treeNode.GetThisLevelNode(Grammar.Instance.ENUMERATOR_ITEM_IDENTIFIER.Name).Token.ValueString;
            // With no ENUMERATOR_VALUE node, the null-conditional leaves Value null.
            Value = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.ENUMERATOR_VALUE.Name)?.Token.Value;

            var documentation = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.DOCUMENTATION_CONTENT.Name);
            // This is the raw token text, so a missing documentation node leaves null.
            DocumentationComment = documentation?.Token.Text;
        }
    }
}
