/*
 * Collects the Roslyn syntax pieces (base types, attribute lists, property and method members) for
 * one constructible AST block, to be used when generating C# type declarations. Each Add method
 * replaces a stored immutable syntax list with a new list that includes the additions, so callers
 * can build it up step by step. GetAccessModifier maps the modifier of a referenced AST block to a
 * C# keyword and falls back to internal. AddMetaLibraryDescriptors turns a type's added-property
 * attributes into attribute lists and then appends one namespace, type and complexity attribute,
 * but only when the solution config is library capable.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Compiler;
using vortex.compiler.libraries;
using vortex.compiler.Parser.Ast;
using Vortex.Compiler.Parser;
using VSolution = vortex.compiler.Compiler.VSolution;

namespace vortex.compiler.Coding
{
    public partial class BuilderCSharpBase
    {
        #region Public Constructors

        public BuilderCSharpBase(AstConstructibleBlockNode astConstructible)
        {
            AstConstructible = astConstructible;
        }

        #endregion Public Constructors

        #region Protected Properties

        protected AstConstructibleBlockNode AstConstructible { get; private set; }

        #endregion Protected Properties

        #region Public Properties

        /// <summary>
        /// Each of these holds one generated declaration for the block; code outside the assembly
        /// can read them but not set them.
        /// </summary>
        public TypeDeclarationSyntax OnlinerTypeDeclarationSyntax { get; internal set; }
        public TypeDeclarationSyntax PlcDocumentationTypeDeclarationSyntax { get; internal set; }
        public TypeDeclarationSyntax IOnlinerTypeDeclarationSyntax { get; internal set; }
        public TypeDeclarationSyntax ShadowTypeDeclarationSyntax { get; internal set; }
        public TypeDeclarationSyntax SignalRTypeDeclarationSyntax { get; internal set; }
        public TypeDeclarationSyntax PlainTypeDeclarationSyntax { get; internal set; }

        #endregion Public Properties

        #region Internal Fields

        /// <summary>
        /// Starts empty. Because SyntaxList is immutable, the AddPropertyMethodMembers overloads
        /// store the list returned by Add or AddRange back into this property.
        /// </summary>
        internal SyntaxList<MemberDeclarationSyntax> propertiesMethodsMembers { get; set; } = new SyntaxList<MemberDeclarationSyntax>();

        #endregion Internal Fields

        #region Protected Properties

        /// <summary>
        /// These three are structs with no initializer, so until something is assigned they hold
        /// their default value, not null.
        /// </summary>
        protected SeparatedSyntaxList<BaseTypeSyntax> BaseTypes { get; set; }

        protected SyntaxList<AttributeListSyntax> Attributes { get; set; }

        protected SyntaxList<MemberDeclarationSyntax> AddedPropertyMembers { get; set; }

        #endregion Protected Properties
        #region Protected Methods

        internal void AddBaseTypes(IEnumerable<BaseTypeSyntax> baseTypes)
        {
            // AddRange returns a new list, and assigning it back is what keeps the additions;
            // dropping the assignment would silently discard them.
            BaseTypes = BaseTypes.AddRange(baseTypes);
        }

        internal void AddAttribute(AttributeListSyntax attribute)
        {
            Attributes = Attributes.Add(attribute);
        }

        internal void AddPropertyMethodMembers(IEnumerable<MemberDeclarationSyntax> members)
        {
            propertiesMethodsMembers = propertiesMethodsMembers.AddRange(members);
        }

        internal void AddPropertyMethodMembers(MemberDeclarationSyntax member)
        {
            propertiesMethodsMembers = propertiesMethodsMembers.Add(member);
        }

        internal bool HasPropertyMethod(string propertyName)
        {
            // Searches the members the add methods fill and the added properties. Only property
            // declarations can match. A method with the same identifier is not counted.
            return propertiesMethodsMembers.Concat(AddedPropertyMembers).ToList().Exists(p =>
            {
                // The as cast gives null for any member that is not a property, so the
                // null-conditional yields null and fails to match a non-null name.
                var identProp = p as PropertyDeclarationSyntax;
                return identProp?.Identifier.ToString() == propertyName;
            });
        }

        internal SyntaxKind GetAccessModifier(VComplexType vType, AstBuiltInOrQualified included = null)
        {
            // An unnamed type is looked up again through the enclosing block's type, using the
            // included type reference, before its node is read.
            if (vType.TypeName == null && included != null)
                vType = AstConstructible.GetVType().GetVType(included);

            // The AST node is resolved on demand. It can still be null afterwards, which the next
            // check handles.
            if (vType.AstNode == null)
                vType.ResolveAstNode();

            AstBlockNode node = vType.AstNode;
            if (node == null)
                return SyntaxKind.InternalKeyword; // We consider it internal if the class is not supported by CS

            // Only the four modifiers listed here map directly; any other enum value falls through
            // to the internal return below.
            switch (node.Modifier)
            {
                case AstNodeBase.AccessModifiersEnum.Public:
                    return SyntaxKind.PublicKeyword;

                case AstNodeBase.AccessModifiersEnum.Internal:
                    return SyntaxKind.InternalKeyword;

                case AstNodeBase.AccessModifiersEnum.Protected:
                    return SyntaxKind.ProtectedKeyword;

                case AstNodeBase.AccessModifiersEnum.Private:
                    return SyntaxKind.PrivateKeyword;
            }

            return SyntaxKind.InternalKeyword; // Consider it internal if we are unable to find it for some reason
        }

        internal SyntaxKind GetAccessModifier(AstVarDeclaration variable)
        {
            {
                // Only composed, non-built-in variable types are looked up in their declaring
                // block. Passing VarType as the included type lets an unnamed type resolve. All
                // other variables map to public.
                if (variable.VarType.IsComposed)
                    return GetAccessModifier(variable.GetVType(), variable.VarType);
            }

            return SyntaxKind.PublicKeyword;
        }

        internal SyntaxKind GetAccessModifier(AstArray variable)
        {
            {
                // Same rule as for plain variables, applied to the element variable of the array.
                if (variable.Var.VarType.IsComposed)
                    return GetAccessModifier(variable.Var.GetVType(), variable.Var.VarType);
            }

            return SyntaxKind.PublicKeyword;
        }

        #endregion Protected Methods

        #region Protected Methods

        /// <summary>
        /// The method sets for nested types in the current type, the descriptors and configuration attributes to be added to the outside world.
        /// It is intended for projections in assignments to the CS code
        /// </summary>
        /// <param name="vType">type's description in TCAsharp</param>
        protected void AddMetaLibraryDescriptors(VComplexType vType)
        {
            // Without library capability nothing is added at all, including the TcOpen attribute
            // below.
            if (!VSolution.Solution.Config.IsLibraryCapable)
                return;

            var attributeToExport = string.Empty;

            // AstNode must already be resolved here, since a null node throws on this loop. A
            // block without added-property attributes has no list, and gives none.
            foreach (var attribute in vType.AstNode.AddPropertyAttributes ?? Enumerable.Empty<AstAddPropertyAttribute>())
            {
                // The attribute name is expected to contain "(" and ")", since the substring
                // arithmetic below relies on both.
                var attributeName = attribute.AddedPropertyName;

                var attributeValue = ctVortexLibraryAttributes.AttributesValuesLib[attribute.AddedPropertyValue];

                // A "," separator is added unless the value kind is "string" or "double"; for
                // example, "string" gives an empty separator.
                var attributeType = (attribute.AddedPropertyValue != "string" && attribute.AddedPropertyValue != "double") ? "," : "";
                // Takes the text between "(" and ")", with "{" removed; for "Foo({Bar)" that is
                // "Bar". If the type's own added-property attributes already contain it, only
                // "Foo" is appended. Otherwise the name, "(", looked-up value, separator, value
                // kind, a control character and ")]" are appended.
                attributeToExport = vType.AddPropertyAttributes.Contains(attributeName.Substring(attributeName.IndexOf("(") + 1, attributeName.IndexOf(")")- attributeName.IndexOf("(") - 1).Replace("{", ""))
                                    ? string.Concat(attributeToExport, attributeName.Substring(0,attributeName.IndexOf("(")))
                                    : string.Concat(attributeToExport, attributeName.Substring(0,attributeName.IndexOf("(")), "(", attributeValue, attributeType, $"{attribute.AddedPropertyValue}{(char)30})]");
            }

            // GetAttributeList splits the accumulated string into attribute lists, and each one is
            // added separately.
            foreach (AttributeListSyntax attributes in attributeToExport.GetAttributeList())
                AddAttribute(attributes);

            // add TcOpen NameSpace + Type + Complexity; the argument is a verbatim string, since
            // its text spans lines
            AddAttribute(SyntaxApi.AttributeList("TcOpenNsAttribute".ToNameSyntax(),
                                         @"@""{{attribute '{0}' := '{1}'}}
                                         {{attribute '{2}' := '{3}'}}
                                         {{attribute '{4}' := '{5}'}} """.FormatWith("TcOpen.Ns", vType.DefaultNamespace,
                                                                                     "TcOpen.Type", vType.TypeName,
                                                                                     "TcOpen.TypeComplexity", vType.TypeComplexity)));
        }

        #endregion Protected Methods
    }
}
