/*
 * Adds a GetNodes extension that walks an AST depth-first and collects the nodes whose runtime
 * type equals the given type exactly, so subclasses do not match.
 */
using System.Collections.Generic;
using Irony.Interpreter.Ast;
using Irony.Parsing;
using vortex.compiler.Compiler;
using Vortex.Compiler.Parser;
using Vortex.Connector.ValueTypes;


namespace vortex.compiler.Parser.Ast
{
    public static class AstNodeHelpers
    {
        public static List<AstNode> GetNodes(this AstNode node, System.Type nodeType, List<AstNode> nodes = null)
        {
            if (nodes == null)
                nodes = new List<AstNode>();
            
            foreach (var childNode in node.ChildNodes)
            {
                // The children of a matched node are not searched, so matches nested below it are
                // skipped.
                if (childNode.GetType() == nodeType)
                    nodes.Add(childNode);
                else
                    GetNodes(childNode, nodeType, nodes);  
            }

            return nodes;
        }
    }

}
