/*
 * Builds a variable-declaration node from its parse-tree node. InitMe reads the comma-separated
 * identifiers, the reference and pointer flags, the physical address pointer, CodeSys and CLR
 * attributes, the variable type, the documentation text and the initial value. Along the way
 * AddError records anonymous in-place enums, array element types that cannot be resolved, and
 * referenced or pointered declarations. The query members (hide, read-only, by-identity, omission,
 * visibility) read the attribute lists InitMe fills, so InitMe must run before they are used.
 * IsTypePublic also reads the complex type stored through SetComplexType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;
using Vortex.Compiler.Parser;
using Vortex.Connector.ValueTypes;
using vortex.compiler.Coding;
using Vortex.Adapter.Project;
using vortex.compiler.Compiler;
using vortex.compiler.Helper;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Connector;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstVarDeclaration : AstNodeBase
    {
        /// <summary>
        /// Trimmed token text of the physical address pointer, or null when the declaration has
        /// none; PhysicalAddressType compares it against the two known kinds.
        /// </summary>
        private string _physicalAddressPointer;

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // One declaration can name several variables, so each IDENTIFIER token is added to
            // Identifiers in source order and Identifier returns the first.
            var commaSeparatedIdentifiers =
                TreeNodeHelpers.GetTheOnlyNode(treeNode, VortexGrammar.GetNodeName_CommaSeparatedIdentifiers());

            foreach (var identifierNode in TreeNodeHelpers.GetAllNodes(commaSeparatedIdentifiers,
                VortexGrammar.GetNodeName_IDENTIFIER()))
            {
                Identifiers.Add(identifierNode.Token.Text);
            }

            IsReferenced = TreeNodeHelpers.HasTheOnlyNode(treeNode, VortexGrammar.GetNodeName_REFERENCED());
            IsPointered = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, VortexGrammar.GetNodeName_POINTERED()) != null;

            var physicalAddressPointerNode = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, VortexGrammar.GetNodeName_PHYSICAL_ADDRESS_POINTER());
            _physicalAddressPointer = physicalAddressPointerNode == null ? null : physicalAddressPointerNode.Token.Text.Trim();

            CodeSysAttributes = TreeNodeHelpers
                .GetAllNodes(treeNode, VortexGrammar.GetNodeName_CODESYS_ATTRIBUTE())
                .ConvertAll(x => x.AstNode as AstCodeSysAttribute);

            ClrAttributes = TreeNodeHelpers
                .GetAllNodes(treeNode, VortexGrammar.GetNodeName_ClrAttribute())
                .ConvertAll(x => x.AstNode as AstClrAttribute);

            // A physical address pointer adds a synthetic CLR attribute whose argument is
            // PhysicalAddressType with ControlArgKey on both sides; for an unrecognised pointer
            // kind the wrapped text is empty.
            if (_physicalAddressPointer != null)
            {
                ClrAttributes.Add(AstClrAttribute.AttributeFactory(Constants.PhysicalAddress,
                    Constants.PhysicalAddressNamespace,
                    Constants.ControlArgKey + PhysicalAddressType + Constants.ControlArgKey));
            }

            var arrayDeclarationTerminal = TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, VortexGrammar.GetNodeName_ARRAY_DECLARATION());
            if (arrayDeclarationTerminal != null)
            {
                Array = AstArray.AstArrayFactory(arrayDeclarationTerminal.AstNode as AstArray, this);
                var typeNode =
                    TreeNodeHelpers.GetThisLevelNode(arrayDeclarationTerminal,
                        VortexGrammar.GetNodeName_TYPE_IDENTIFIER());
                // The element type comes from the array declaration's own TYPE_IDENTIFIER; if that
                // lookup throws MissingMemberException, an error is recorded and VarType stays
                // unset.
                try
                {
                    VarType =
                        TreeNodeHelpers.GetThisLevelNode(typeNode,
                            VortexGrammar.GetNodeName_BUILT_IN_OR_QUALIFIED()).AstNode as AstBuiltInOrQualified;
                }
                catch (MissingMemberException ex)
                {
                    AddError(Constants.ArrayDeclarationRequiresStaticSpanAllowedDataType,
                        context,
                        treeNode,
                        treeNode.Span);
                }
            }
            else if (TreeNodeHelpers.GetTheOnlyNodeOrNull(treeNode, VortexGrammar.GetNodeName_ANONYMOUS_ENUM()) == null)
            {
                // Plain declaration without an in-place enum: the type is read from the single
                // TYPE_IDENTIFIER child.
                var typeNode = TreeNodeHelpers.GetTheOnlyNode(treeNode, VortexGrammar.GetNodeName_TYPE_IDENTIFIER());
                VarType =
                    TreeNodeHelpers.GetTheOnlyNode(typeNode,
                        VortexGrammar.GetNodeName_BUILT_IN_OR_QUALIFIED()).AstNode as AstBuiltInOrQualified;
            }
            else
            {
                // An anonymous enum declared in place is rejected, and VarType stays unset in this
                // branch.
                AddError(Constants.EnumInplaceDeclarationNotAllowed, context, treeNode, treeNode.Span);
            }

            // Referenced and pointered declarations both report an error here; a pointered
            // variable is also hidden by IsVisible.
            if (IsReferenced)
            {
                AddError(Constants.MissingReferenceCaretError, context, treeNode, treeNode.Span);
            }
            if (IsPointered)
            {
                AddError(Constants.MissingPointerUsageError, context, treeNode, treeNode.Span);
            }

            AddPropertyAttributes = TreeNodeHelpers.GetAllNodes(treeNode, VortexGrammar.GetNodeName_AddPropertyAttribute())
                .ConvertAll(x => x.AstNode as AstAddPropertyAttribute);

            if (AddPropertyAttributes.Count <= 0)
            {
                AddPropertyAttributes = new List<AstAddPropertyAttribute>();
            }

            // Only the first documentation member is used; DocumentationComment becomes its
            // content token text, or null when it has no content node.
            var documentationNode = TreeNodeHelpers.GetAllNodes(treeNode,
                VortexGrammar.GetNodeName_DOCUMENTATION_MEMBER_CONTENT()).FirstOrDefault();
            if (documentationNode != null)
            {
                var documentationContentNode =
                    TreeNodeHelpers.GetTheOnlyNodeOrNull(documentationNode,
                        VortexGrammar.GetNodeName_DOCUMENTATION_CONTENT());
                DocumentationComment = documentationContentNode == null ? null : documentationContentNode.Token.Text;
            }

            // Only the first InitValue token is kept, as the raw source text.
            var initValueNode = TreeNodeHelpers.GetTheOnlyNode(treeNode, VortexGrammar.GetNodeName_VALUE_INITIALIZER());
            if (initValueNode != null)
            {
                var initNode = TreeNodeHelpers.GetAllNodes(initValueNode, VortexGrammar.GetNodeName_InitValue())
                    .FirstOrDefault();
                InitValue = initNode == null ? null : initNode.Token.Text;
            }
        }

        public string InitValue { get; private set; }

        public string PhysicalAddressType
        {
            get
            {
                // An unrecognised pointer kind yields an empty string.
                if (_physicalAddressPointer.ToString() == Constants.PhysicalAddressPlcType)
                {
                    return Constants.PhysicalAddressPlcTypeArg;
                }
                if (_physicalAddressPointer.ToString() == Constants.PhysicalAddressProjectType)
                {
                    return Constants.PhysicalAddressProjectTypeArg;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string when no added property named Address exists, null when that
        /// property has no value, and otherwise the value's string form.
        /// </summary>
        public string GetHumanReadable()
        {
            var addressAttrib = AddPropertyAttributes.Where(x => x.AddedPropertyName == Constants.Address).FirstOrDefault();
            if (addressAttrib == null)
            {
                return string.Empty;
            }

            var addr = addressAttrib.AddedPropertyValue;
            if (addr != null)
            {
                return addr.ToStr();
            }

            return null;
        }

        /// <summary>
        /// Set only through the private setter and read by IsTypePublic through GetComplexType.
        /// </summary>
        private VComplexType _complexType;

        internal VComplexType GetComplexType() { return _complexType; }

        private void SetComplexType(VComplexType complexType) { _complexType = complexType; }

        private IVTypeInfo _typeInfo;
        
        internal IVTypeInfo GetTypeInfo() { return _typeInfo; }
        
        private void SetTypeInfo(IVTypeInfo typeInfo) { _typeInfo = typeInfo; }

        public VComplexType DeclaringVType { get; private set; }

        public bool IsArray { get { return Array != null; } }

        public string ProjectNamespace { get; internal set; }

        /// <summary>
        /// A variable is visible unless a CodeSys hide attribute, the pointer flag or Unsupported
        /// applies.
        /// </summary>
        internal bool IsVisible()
        {
            return !HasHideAttribute && !IsPointered && !Unsupported;
        }

        /// <summary>
        /// Requires at least one identifier; InitMe adds one per IDENTIFIER token.
        /// </summary>
        public string Identifier
        {
            get { return Identifiers[0]; }
        }

        public List<string> Identifiers { get; } = new List<string>();

        public AstBuiltInOrQualified VarType { get; private set; }

        public bool IsReferenced { get; set; }

        public bool IsPointered { get; private set; }

        public bool HasHideAttribute {
            get {
                // Double quotes are stripped from both the attribute value and Constants.Hide, so
                // quoted and unquoted spellings match.
                return CodeSysAttributes.Exists(delegate (AstCodeSysAttribute x)
                {
                    return x.AttribValue.StripDoubleQuotes() == Constants.Hide.StripDoubleQuotes();
                });
            }
        }

        public bool IsReadOnly {
            get {
                return ClrAttributes.Exists(delegate (AstClrAttribute x) { return x.AttributeIdentifier.Identifier == Constants.ReadOnly; } );
            }
        }

        public bool IsByIdentity
        {
            get {
                // Either a ById or a Dereferenced attribute identifier marks the variable as by
                // identity.
                return ClrAttributes.Exists(delegate (AstClrAttribute x) { return x.AttributeIdentifier.Identifier == Constants.ById || x.AttributeIdentifier.Identifier == Constants.Dereferenced; });
            }
        }

        public AstArray Array { get; private set; }

        /// <summary>
        /// For each requested omission it finds the Omit attribute by short or fully qualified
        /// name. It returns true when one of that attribute's arguments equals the omission wrapped
        /// in UnaryQuote, so IsOmitted("x") matches an argument written as quote, x, quote.
        /// </summary>
        public bool IsOmitted(params string[] omissions)
        {
            foreach (var item in omissions)
            {
                // Only the first Omit attribute found is examined, even if several are declared.
                var attribute = ClrAttributes.FirstOrDefault(delegate (AstClrAttribute x)
                {
                    return x.AttributeIdentifier.FullyQualified.ToString() == Constants.OmitAttribute
                        || x.AttributeIdentifier.FullyQualified.ToString() == Constants.OmitAttributeFullyQualified;
                });

                if (attribute != null && attribute.AttributeArguments.Exists(delegate(AstClrAttributeArgument x)
                    {
                        return (x.AttributeValue.ToString() == string.Concat(Constants.UnaryQuote, item, Constants.UnaryQuote));
                    }))
                {
                    return true;
                }
            }
            return false;
        }

        public void MakeEnumeratorType(AstNodeENUM AstEnum)
        {
            // The attribute argument is "=" plus the qualified type name between ControlArgKey
            // markers, and it is built from the name as it stands before
            // VarType.MakeEnumeratorType runs.
            ClrAttributes.Add(AstClrAttribute.AttributeFactory(Constants.MapToIndexBaseOf,
                                                              Constants.MapToIndexBaseOfNamespace,
                                                              Constants.ControlArgKey + "=" + VarType.Qualified.QualifiedName + Constants.ControlArgKey));
            VarType.MakeEnumeratorType(AstEnum);
        }

        /// <summary>
        /// Requires VarType; a type that is not built-in is public only when its complex type is
        /// known and was declared with the public modifier.
        /// </summary>
        public bool IsTypePublic { get { return (VarType.IsBuiltIn || (GetComplexType().Knowable != KnowableEnum.NotKnowable && GetComplexType().AstNode.Modifier == VortexGrammar.PublicModifier)); } }
    }
}
