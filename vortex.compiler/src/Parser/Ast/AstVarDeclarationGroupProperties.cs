/*
 * Records which storage qualifiers a variable declaration group carries; each flag is true when at
 * least one matching keyword node appears anywhere under the parse-tree node, so a repeated
 * keyword still gives true.
 */
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public class AstVarDeclarationGroupProperties : AstNodeBase
    {
        public bool Constant { get; private set; }

        public bool IsRetain { get; private set; }

        public bool IsPersistent { get; private set; }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            Constant = treeNode.GetAllNodes(Grammar.Instance.CONSTANT.Name).Count > 0;
            IsRetain = treeNode.GetAllNodes(Grammar.Instance.RETAIN.Name).Count > 0;
            IsPersistent = treeNode.GetAllNodes(Grammar.Instance.PERSISTENT.Name).Count > 0;
        }
    }
}
