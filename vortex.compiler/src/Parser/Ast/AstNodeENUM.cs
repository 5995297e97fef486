using System.Collections.Generic;
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// An enumeration type; its items in source order.
    /// </summary>
    public partial class AstNodeENUM : AstBlockNode
    {
        public List<AstEnumItem> EnumItems { get; private set; } = new List<AstEnumItem>();

        /// <summary>
        /// The built-in type after the item list, null when none is written.
        /// </summary>
        public AstBuiltInTypeNode BaseType { get; private set; }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            InitBlock(treeNode);

            EnumItems = treeNode.GetAllNodes(Grammar.Instance.ENUMERATOR_ITEM.Name).ConvertAll(node => node.AstNode as AstEnumItem);
            BaseType = treeNode.GetThisLevelNode(Grammar.Instance.ENUM_VALUE_MODIFIER.Name)
                .GetTheOnlyNodeOrNull(Grammar.Instance.BUILT_IN_TYPE.Name)?.AstNode as AstBuiltInTypeNode;
        }
    }
}
