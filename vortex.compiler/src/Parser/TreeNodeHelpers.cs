using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;
using vortex.compiler.Parser.Ast;

namespace Vortex.Compiler.Parser
{
    /// <summary>
    /// Lookups by term name in a parse tree. The searches go down through the children, but not
    /// into a node that already matched, so a nested declaration is not taken for the outer one.
    /// </summary>
    public static class TreeNodeHelpers
    {
        public static List<ParseTreeNode> GetAllNodes(this ParseTreeNode treeNode, string nodeName)
        {
            var nodes = new List<ParseTreeNode>();
            Collect(treeNode, nodeName, nodes);
            return nodes;
        }

        private static void Collect(ParseTreeNode treeNode, string nodeName, List<ParseTreeNode> nodes)
        {
            foreach (var child in treeNode.ChildNodes)
            {
                if (child.Term.Name == nodeName)
                    nodes.Add(child);
                else
                    Collect(child, nodeName, nodes);
            }
        }

        /// <summary>
        /// Throws when the node is missing or found more than once.
        /// </summary>
        public static ParseTreeNode GetTheOnlyNode(this ParseTreeNode treeNode, string nodeName)
        {
            var node = GetTheOnlyNodeOrNull(treeNode, nodeName);
            if (node == null)
                throw new MissingMemberException(treeNode.Term.Name, nodeName);
            return node;
        }

        /// <summary>
        /// Null when the node is missing; throws when it is found more than once.
        /// </summary>
        public static ParseTreeNode GetTheOnlyNodeOrNull(this ParseTreeNode treeNode, string nodeName)
        {
            var nodes = GetAllNodes(treeNode, nodeName);
            if (nodes.Count > 1)
                throw new InvalidOperationException($"More than one '{nodeName}' in '{treeNode.Term.Name}'.");
            return nodes.FirstOrDefault();
        }

        public static bool HasTheOnlyNode(this ParseTreeNode treeNode, string nodeName) => GetAllNodes(treeNode, nodeName).Count == 1;

        /// <summary>
        /// Looks at the direct children only; throws MissingMemberException when none matches.
        /// </summary>
        public static ParseTreeNode GetThisLevelNode(this ParseTreeNode treeNode, string nodeName)
        {
            var node = treeNode.ChildNodes.Find(child => child.Term.Name == nodeName);
            if (node == null)
                throw new MissingMemberException(treeNode.Term.Name, nodeName);
            return node;
        }

        /// <summary>
        /// The node of the declaration the source holds: the only child of the BLOCK root.
        /// </summary>
        public static object GetBlockNode(ParseTree tree) => tree.Root.ChildNodes[0].AstNode;

        public static AstMethodDeclaration GetMethodNode(ParseTree tree) => GetBlockNode(tree) as AstMethodDeclaration;

        public static AstPropertyDeclaration GetPropertyNode(ParseTree tree) => GetBlockNode(tree) as AstPropertyDeclaration;
    }
}
