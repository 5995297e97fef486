using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// Root of every type declaration node: its name, namespace, base and access modifier.
    /// </summary>
    public partial class AstBlockNode : AstNodeBase
    {
        public string Name { get; protected set; }

        public string Namespace { get; protected set; }

        /// <summary>
        /// "Ns.Name", or the bare name when no namespace is declared.
        /// </summary>
        public string QualifiedName => string.IsNullOrEmpty(Namespace) ? Name : $"{Namespace}.{Name}";

        public AstExtending Extends { get; protected set; }

        public bool IsExtended => Extends?.Reference != null;

        /// <summary>
        /// The base type resolved in the project, set when the block is coded.
        /// </summary>
        public VComplexType VTypeExtended { get; protected set; }

        /// <summary>
        /// True when the project knows the type named after EXTENDS.
        /// </summary>
        public bool IsExtendedByKnownType
        {
            get
            {
                var extending = VTypeExtended ?? GetVProject()?.GetExtendingType(Extends);
                return extending != null && extending.Knowable != KnowableEnum.NotKnowable;
            }
        }

        /// <summary>
        /// No modifier written is public.
        /// </summary>
        public AccessModifiersEnum Modifier
        {
            get
            {
                switch (_modifier)
                {
                    case "PRIVATE":
                        return AccessModifiersEnum.Private;
                    case "PROTECTED":
                        return AccessModifiersEnum.Protected;
                    case "INTERNAL":
                        return AccessModifiersEnum.Internal;
                    default:
                        return AccessModifiersEnum.Public;
                }
            }
        }

        public bool AddedPropertyExists(string addedPropertyName)
        {
            return AddPropertyAttributes != null && AddPropertyAttributes.Exists(a => a.AddedPropertyName == addedPropertyName);
        }

        /// <summary>
        /// Reads the parts all type declarations share: name, manifest namespace, base,
        /// attributes and access modifier.
        /// </summary>
        protected void InitBlock(ParseTreeNode treeNode)
        {
            var identifier = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.IDENTIFIER.Name);
            if (identifier != null)
                Name = identifier.Token.ValueString;

            var manifest = treeNode.ChildNodes.Find(node => node.Term.Name == Grammar.Instance.UNIT_MANIFEST.Name);
            var manifestNamespace = manifest?.GetTheOnlyNodeOrNull(Grammar.Instance.UNIT_MANIFEST_NAMESPACE.Name);
            if (manifestNamespace != null)
                Namespace = manifestNamespace.GetTheOnlyNode(Grammar.Instance.STRING_LITERAL.Name).Token.ValueString;

            var extendsNode = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.Extending.Name);
            if (extendsNode != null)
                Extends = extendsNode.AstNode as AstExtending;

            var blockAttributes = treeNode.GetTheOnlyNodeOrNull(Grammar.Instance.BLOCK_ATTRIBUTES.Name);
            if (blockAttributes != null)
            {
                CodeSysAttributes = blockAttributes.GetAllNodes(Grammar.Instance.CODESYS_ATTRIBUTE.Name).ConvertAll(attr => attr.AstNode as AstCodeSysAttribute);
                ClrAttributes = blockAttributes.GetAllNodes(Grammar.Instance.ClrAttribute.Name).ConvertAll(attr => attr.AstNode as AstClrAttribute);
                var addProperties = blockAttributes.GetAllNodes(Grammar.Instance.AddPropertyAttribute.Name).ConvertAll(attr => attr.AstNode as AstAddPropertyAttribute);
                if (addProperties.Count > 0)
                    AddPropertyAttributes = addProperties;
            }

            _modifier = GetModifier(treeNode, Grammar.Instance.BLOCK_ACCESS_MODIFIER.Name);
        }
    }
}
