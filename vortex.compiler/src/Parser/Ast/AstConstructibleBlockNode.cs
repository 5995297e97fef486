using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// A type with members in VAR sections: function block, program, global list, struct and
    /// union. It is also the node of the grammar's BLOCK root.
    /// </summary>
    public partial class AstConstructibleBlockNode : AstBlockNode
    {
        private AstVarDeclarationSection varDeclarationSection;

        public virtual AstVarDeclarationSection VarDeclarationSection
        {
            get { return varDeclarationSection; }
            protected set { varDeclarationSection = value; }
        }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            InitBlock(treeNode);

            var section = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.VAR_DECLARATION_SECTION.Name);
            if (section != null)
                VarDeclarationSection = section.AstNode as AstVarDeclarationSection;
        }
    }
}
