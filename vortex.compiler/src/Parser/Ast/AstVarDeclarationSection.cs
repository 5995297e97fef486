/*
 * Holds the VAR sections of a block as declaration groups and codes them one after another into
 * the given type.
 */
using System.Collections.Generic;
using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// The VAR_* sections of a block, in source order.
    /// </summary>
    public class AstVarDeclarationSection : AstNodeBase
    {
        public List<AstVarDeclarationGroup> VarDeclarationGroups { get; private set; } = new List<AstVarDeclarationGroup>();

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // Each direct child becomes one group, and a child whose node is not a group becomes
            // null in the list.
            VarDeclarationGroups = treeNode.ChildNodes.ConvertAll(x => x.AstNode as AstVarDeclarationGroup);
        }

        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            foreach (var group in VarDeclarationGroups)
            {
                group.Code(context, type);
            }
        }
    }
}
