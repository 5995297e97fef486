/*
 * Builds a tree of instances in which each node carries a dotted qualified name. The public
 * factory either starts a new root named after the block or extends a tree the caller passes in,
 * then runs ConstructInstanceTree to fill it. The private helpers create one child node per
 * variable declaration and flatten a block's declarations in source order. Child lists are created
 * lazily.
 */
using System.Collections.Generic;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    public partial class InstanceTree
    {
        public static InstanceTree ConstructibleInstanceTreeFactory(AstConstructibleBlockNode baseNode,InstanceTree tree=null)
        {
            // A passed-in tree keeps its own name; the block's qualified name is used only for a
            // new root.
            if (tree == null)
            {
                tree = new InstanceTree();
                tree.SetQualifiedName(baseNode.QualifiedName);
            }
            ConstructInstanceTree(baseNode, tree);
            return tree;
        }

        #region privates
    
        private AstNodeBase AstNode;
        private string qualifiedName;
        private List<InstanceTree> _children;

        private InstanceTree()
        {
        }

        private void SetAstNode(AstNodeBase node)
        {
            AstNode = node;
        }

        internal string GetQualifiedName()
        {
            return qualifiedName;
        }

        private void SetQualifiedName(string name)
        {
            qualifiedName = name;
        }

        internal List<InstanceTree> GetChildren()
        {
            // Created on first request, so callers never receive null.
            if (_children == null)
            {
                _children = new List<InstanceTree>();
            }
            return _children;
        }

        private static InstanceTree InstanceTreeFactory(string baseQualifiedName, AstVarDeclaration d)
        {
            InstanceTree tree = new InstanceTree();
            tree.AstNode = d;
            // The child name is the parent name plus the identifier, e.g. "Main" and "motor" give
            // "Main.motor".
            tree.SetQualifiedName(baseQualifiedName + @"." + d.Identifier);
            return tree;
        }

        private static List<AstVarDeclaration> VarChildren(AstConstructibleBlockNode cStruct)
        {
            List<AstVarDeclaration> varDeclarations = new List<AstVarDeclaration>();

            // Walks groups, then lists, then declarations, so the result keeps declaration order
            // across all three levels.
            foreach (var group in cStruct.VarDeclarationSection.VarDeclarationGroups)
            {
                foreach (var l in group.VarDeclarationList)
                {
                    foreach (var d in l.VarDeclarations)
                    {
                        varDeclarations.Add(d);
                    }
                }
            }
            return varDeclarations;
        }

        #endregion
    }
}
