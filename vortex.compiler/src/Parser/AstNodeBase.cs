using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Ast;
using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using vortex.compiler.ST_DeclarationParser;

namespace Vortex.Compiler.Parser
{
    /// <summary>
    /// Base of every node the declaration grammar builds. Irony creates each node with the
    /// parameterless constructor and calls Init, which hands on to InitMe.
    /// </summary>
    public class AstNodeBase : IAstNodeInit
    {
        public enum AccessModifiersEnum
        {
            Public,
            Internal,
            Protected,
            Private
        }

        /// <summary>
        /// The grammar the nodes read their term names from, under the names the nodes use.
        /// </summary>
        protected static class Grammar
        {
            public static DeclarationGrammar Instance => DeclarationGrammar.Instance;
        }

        protected DeclarationGrammar MyGrammar => DeclarationGrammar.Instance;

        protected DeclarationGrammar Nonterminals => DeclarationGrammar.Instance;

        private ParseTree _parseTree;

        protected string _modifier;

        public List<AstCodeSysAttribute> CodeSysAttributes { get; protected set; } = new List<AstCodeSysAttribute>();

        public List<AstClrAttribute> ClrAttributes { get; protected set; } = new List<AstClrAttribute>();

        public List<AstAddPropertyAttribute> AddPropertyAttributes { get; protected set; }

        public string DocumentationComment { get; protected set; }

        public void Init(AstContext context, ParseTreeNode parseNode)
        {
            var astContext = context as DefaultAstContext;
            _parseTree = astContext?.ParseTree;

            // Block documentation sits right under the node; members read their own.
            var documentation = parseNode.ChildNodes.Find(node => node.Term.Name == MyGrammar.DOCUMENTATION_BLOCK.Name);
            if (documentation != null)
            {
                var content = TreeNodeHelpers.GetTheOnlyNodeOrNull(documentation, MyGrammar.DOCUMENTATION_CONTENT.Name);
                DocumentationComment = content?.Token.Text;
            }

            InitMe(astContext, parseNode);
        }

        protected virtual void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
        }

        public void Code(CodeContext context, VComplexType type)
        {
            CodeMe(context, type);
        }

        protected virtual void CodeMe(CodeContext context, VComplexType type)
        {
        }

        protected virtual void PreCodeMe(object param)
        {
        }

        /// <summary>
        /// The type whose source this node was parsed from; the parser tags the tree with it.
        /// </summary>
        public VComplexType GetVType() => _parseTree?.Tag as VComplexType;

        public VProject GetVProject() => GetVType()?.VProject;

        /// <summary>
        /// Text of the modifier under the named node, empty when none is written.
        /// </summary>
        protected string GetModifier(ParseTreeNode treeNode, string modifierNodeName)
        {
            var modifierNode = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, modifierNodeName);
            if (modifierNode == null) return string.Empty;
            return modifierNode.FindTokenAndGetText() ?? string.Empty;
        }

        protected ParseTreeNodeList GetChildNodes(ParseTreeNode treeNode) => treeNode.ChildNodes;

        protected string GetText(Token token) => token.Text;

        protected ParseTreeNode GetTheOnlyNode(ParseTreeNodeList list, Func<ParseTreeNode, bool> predicate) => list.Single(predicate);

        protected void AddError(string message, DefaultAstContext context, ParseTreeNode treeNode, SourceSpan span)
        {
            context.AddMessage(Irony.ErrorLevel.Error, span.Location, message);
        }

        protected void Error(string message, DefaultAstContext context, ParseTreeNode treeNode, AstNodeBase node)
        {
            AddError(message, context, treeNode, treeNode.Span);
        }
    }
}
