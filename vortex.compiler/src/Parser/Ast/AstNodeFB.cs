/*
 * Builds a block node from an Irony parse tree and later codes it into a VComplexType. InitMe
 * reads the name, an optional manifest namespace, an optional extension, the var declaration
 * section, block attributes and the access modifier. CodeMe uses these values, so InitMe has to
 * run first. CodeMe resolves the extended type, codes the var blocks, then every method the type
 * holds, then the added property members.
 */
using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;


namespace vortex.compiler.Parser.Ast
{
    public class AstNodeFB : AstConstructibleBlockNode
    {
        protected override void CodeMe(CodeContext context, VComplexType vtype)
        {
            // Extends is set in InitMe only when an Extending node is present, so for a block
            // without one this lookup gets whatever value Extends already had.
            var extendedType = vtype.VProject.GetExtendingType(Extends);
            VTypeExtended = extendedType;

            // Add our var blocks.
            VarDeclarationSection.Code(context, vtype);

            // Add all methods.
            foreach (var method in vtype.AstMethods)
            {
                // Methods come from vtype.AstMethods rather than from this node's own children.
                method.Code(context, vtype);
            }

            // Add all property members.
            vtype.GetConstructibleDefinition().CodeAddedPropertyMembers(this);
        }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // Get FB name
            Name = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.IDENTIFIER.Name).Token.ValueString;
            
            var manifest = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.UNIT_MANIFEST.Name);
            if (manifest != null)
            {
                // Each Find result in this chain is dereferenced directly, so a manifest that is
                // present must hold a namespace node with a string literal.
                Namespace = manifest
                    .ChildNodes.Find(node => node.Term.Name == Grammar.Instance.UNIT_MANIFEST_NAMESPACE.Name)
                    .ChildNodes.Find(node => node.Term.Name == Grammar.Instance.STRING_LITERAL.Name).Token.ValueString;
            }

            var extendsNode = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.Extending.Name);
            if (extendsNode != null)
                Extends = (extendsNode.AstNode as AstExtending);
            
            // Get var blocks
            VarDeclarationSection = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.VAR_DECLARATION_SECTION.Name).AstNode as AstVarDeclarationSection;

            var blockAttributes = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.BLOCK_ATTRIBUTES.Name);
            if (blockAttributes != null)
            {
                CodeSysAttributes = blockAttributes.GetAllNodes(Grammar.Instance.CODESYS_ATTRIBUTE.Name).ConvertAll(attr => attr.AstNode as AstCodeSysAttribute);
                ClrAttributes = blockAttributes.GetAllNodes(Grammar.Instance.ClrAttribute.Name).ConvertAll(attr => attr.AstNode as AstClrAttribute);
                var addProperties = blockAttributes.GetAllNodes(Grammar.Instance.AddPropertyAttribute.Name).ConvertAll(attr => attr.AstNode as AstAddPropertyAttribute);
                // With no add-property attributes, the property keeps its earlier value instead of
                // receiving an empty list.
                if (addProperties.Count > 0)
                    AddPropertyAttributes = addProperties;
            }

            // Get access modifier
            _modifier = GetModifier(treeNode, Grammar.Instance.BLOCK_ACCESS_MODIFIER.Name);
        }
    
        protected override void PreCodeMe(object param)
        {
        }
    }
}
