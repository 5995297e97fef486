/*
 * Reads a method's parse node into its name, access modifier text, return type, CodeSys and CLR
 * attributes, and VAR section. Coding later goes through the owning type's constructible
 * definition.
 */
using Irony.Parsing;
using Vortex.Compiler.Parser;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// A method's declaration: name, modifier, return type, attributes and VAR sections.
    /// </summary>
    public partial class AstMethodDeclaration : AstNodeBase
    {
        public string Name { get; private set; }

        /// <summary>
        /// This is the raw text that GetModifier returns. AstBlockNode, in contrast, maps its
        /// modifier to AccessModifiersEnum.
        /// </summary>
        public string Modifier { get; private set; }

        /// <summary>
        /// Null when the method returns nothing, or returns a reference.
        /// </summary>
        public AstBuiltInOrQualified Returns { get; private set; }

        /// <summary>
        /// Empty when the method declares no VAR section.
        /// </summary>
        public AstVarDeclarationSection VarDeclarationSection { get; private set; } = new AstVarDeclarationSection();

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            Name = treeNode.GetThisLevelNode(Grammar.Instance.IDENTIFIER.Name).Token.ValueString;
            Modifier = GetModifier(treeNode, Grammar.Instance.METHOD_ACCESS_MODIFIER.Name);

            var ret = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.RETURN_TYPE.Name);
            // Find looks only at the direct children of RETURN_TYPE. If no child is
            // BUILT_IN_OR_QUALIFIED, the ?. leaves Returns null.
            if (ret != null)
                Returns = ret.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.BUILT_IN_OR_QUALIFIED.Name)?.AstNode as AstBuiltInOrQualified;

            var attributes = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.METHOD_ATTRIBUTES.Name);
            // With no METHOD_ATTRIBUTES node, both attribute lists keep the values they already
            // had. The "as" casts turn any node that is not of the expected type into a null entry
            // instead of throwing.
            if (attributes != null)
            {
                CodeSysAttributes = attributes.GetAllNodes(Grammar.Instance.CODESYS_ATTRIBUTE.Name).ConvertAll(node => node.AstNode as AstCodeSysAttribute);
                ClrAttributes = attributes.GetAllNodes(Grammar.Instance.ClrAttribute.Name).ConvertAll(node => node.AstNode as AstClrAttribute);
            }

            var section = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.VAR_DECLARATION_SECTION.Name);
            // If the section node's AstNode is not an AstVarDeclarationSection, the "as" cast
            // replaces the empty default with null.
            if (section != null)
                VarDeclarationSection = section.AstNode as AstVarDeclarationSection;
        }
    }
}
