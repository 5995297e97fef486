/*
 * Holds the variable declarations of one list and codes each of them in source order against the
 * same complex type.
 */
using System.Collections.Generic;
using Irony.Parsing;
using vortex.compiler.Compiler;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public class AstVarDeclarationList : AstNodeBase
    {
        public List<AstVarDeclaration> VarDeclarations { get; private set; }
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // Each child node's AST node is cast to AstVarDeclaration, so a child of another kind
            // becomes a null entry.
            VarDeclarations = treeNode
                .ChildNodes
                .ConvertAll(x => x.AstNode as AstVarDeclaration);
        }
        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            foreach (var varDeclaration in VarDeclarations)
            {
                varDeclaration.Code(context, type);
            }
        }
        public string ProjectNamespace { get; internal set; }
    }
}
