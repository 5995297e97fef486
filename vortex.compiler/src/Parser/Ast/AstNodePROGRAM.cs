/*
 * Fills a PROGRAM block node from its Irony parse tree: its name, an optional manifest namespace,
 * the var declaration section, block attributes and the access modifier. Unlike AstNodeFB, it
 * reads no extension and defines no CodeMe of its own.
 */
using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;


namespace vortex.compiler.Parser.Ast
{
    public class AstNodePROGRAM : AstConstructibleBlockNode
    {
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // Get PROGRAM name.
            Name = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.IDENTIFIER.Name).Token.ValueString;

            // Get manifest.
            var manifest = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.UNIT_MANIFEST.Name);
            if (manifest != null)
            {
                // Namespace is read only when a manifest exists, and that manifest must then
                // contain a namespace node holding a string literal, since each Find result is
                // dereferenced.
                Namespace = manifest
                    .ChildNodes.Find(node => node.Term.Name == Grammar.Instance.UNIT_MANIFEST_NAMESPACE.Name)
                    .ChildNodes.Find(node => node.Term.Name == Grammar.Instance.STRING_LITERAL.Name).Token.ValueString;
            }

            // Get var blocks
            VarDeclarationSection = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.VAR_DECLARATION_SECTION.Name).AstNode as AstVarDeclarationSection;

            var blockAttributes = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.BLOCK_ATTRIBUTES.Name);
            if (blockAttributes != null)
            {
                // ConvertAll with 'as' leaves a null entry for any matched node whose AstNode is
                // not the expected attribute type.
                CodeSysAttributes = blockAttributes.GetAllNodes(Grammar.Instance.CODESYS_ATTRIBUTE.Name).ConvertAll(attr => attr.AstNode as AstCodeSysAttribute);
                ClrAttributes = blockAttributes.GetAllNodes(Grammar.Instance.ClrAttribute.Name).ConvertAll(attr => attr.AstNode as AstClrAttribute);
                var addProperties = blockAttributes.GetAllNodes(Grammar.Instance.AddPropertyAttribute.Name).ConvertAll(attr => attr.AstNode as AstAddPropertyAttribute);
                // AddPropertyAttributes is assigned only for a non-empty list, so with none it
                // keeps its previous value.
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
