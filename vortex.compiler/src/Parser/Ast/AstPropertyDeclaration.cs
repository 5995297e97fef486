/*
 * Holds a property declaration taken from the parse tree: its name, access modifier, optional
 * return type and optional attribute block. The attribute block gives both CodeSys attributes and
 * CLR attributes. HasRpcEnable checks the CodeSys attributes for the RPC flag. Code generation
 * does nothing for this node.
 */
using System;
using System.Collections.Generic;
using Irony.Parsing;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Parser.Ast
{


    public class AstPropertyDeclaration : AstNodeBase
    {

        protected override void CodeMe(CodeContext context, VComplexType vtype)
        {
        }

        private string modifier;
        private AstBuiltInOrQualified returns;
        private string name;
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            ParseTreeNodeList children = GetChildNodes(treeNode);
            string name = GetText(GetTheOnlyNode(children, node => node.Term.Name == base.MyGrammar.IDENTIFIER.Name).Token);

            // The return type is optional; with no RETURN_TYPE node, Returns is null.
            var ret = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, MyGrammar.RETURN_TYPE.Name);
            Returns = (ret == null ? null : TreeNodeHelpers.GetTheOnlyNode(ret, MyGrammar.BUILT_IN_OR_QUALIFIED.Name)?.AstNode) as AstBuiltInOrQualified;

            var attributes = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, MyGrammar.METHOD_ATTRIBUTES.Name);

            Modifier = GetModifier(treeNode, MyGrammar.BLOCK_ACCESS_MODIFIER.Name);

            // Without an attribute block this is an empty list rather than null, so HasRpcEnable
            // can search it safely.
            CodeSysAttributes = (attributes == null) ? new List<AstCodeSysAttribute>() :
                                TreeNodeHelpers.GetAllNodes(attributes, MyGrammar.CODESYS_ATTRIBUTE.Name)
                                            .ConvertAll(node => node.AstNode as AstCodeSysAttribute);
            Name = name;

            // ClrAttributes is assigned only when an attribute block exists; otherwise it keeps
            // whatever value it already had.
            if (attributes != null)
                ClrAttributes = TreeNodeHelpers.GetAllNodes(attributes, MyGrammar.ClrAttribute.Name)
                                    .ConvertAll(node => node.AstNode as AstClrAttribute);
        }

        public bool HasRpcEnable
        {
            get
            {
                List<AstCodeSysAttribute> source = CodeSysAttributes;
                // Case-insensitive match: a value of "RpcEnable" or "rpcenable" upper-cases to
                // "RPCENABLE" and counts.
                return source.Exists(a => a.AttribValue.ToUpper() == "RPCENABLE".ToUpper());
            }

        }

        protected override void PreCodeMe(object param) { }


        public string Modifier
        {
            get { return modifier; }

            private set { modifier = value; }
        }

        public AstBuiltInOrQualified Returns
        {
            get { return returns; }

            private set { returns = value; }
        }

        public string Name
        {
            get { return name; }

            private set { name = value; }
        }

    }
}
