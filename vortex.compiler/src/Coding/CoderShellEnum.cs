/*
 * Builds the Roslyn syntax for a generated enum type. Enum members are appended one at a time to
 * an immutable member list. When the solution config is library capable, a descriptor attribute
 * can also be added to an attribute list. The finished declaration is exposed through
 * TypeDeclaration, which both the general declaration list and the enum-specific property return.
 * Every other shell output returns null, or an empty sequence for TypeScript sources.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using VSolution = vortex.compiler.Compiler.VSolution;

namespace vortex.compiler.Coding
{
    public partial class CoderShellEnum : ICoderShell
    {
        public CSharpSyntaxNode TypeDeclaration
        {
            get;
            private set;
        }
        /// <summary>
        /// Each get returns a new one-element list holding TypeDeclaration, which is null until it
        /// has been set.
        /// </summary>
        public IEnumerable<CSharpSyntaxNode> CSharpDeclarationSyntaxNodes
        {
            get
            {
                var result = new List<CSharpSyntaxNode>();
                result.Add(TypeDeclaration);
                return result;
            }
        }

        /// <summary>
        /// Roslyn lists are immutable values: each Add returns a new list, so both fields must be
        /// reassigned, and their default is an empty list.
        /// </summary>
        SeparatedSyntaxList<EnumMemberDeclarationSyntax> _enumMembers;
        SyntaxList<AttributeListSyntax> _attributes;

        /// <summary>
        /// Appends one member in call order. A member with no Value gets only its identifier;
        /// otherwise it gets an explicit '= literal' initializer. In both cases the item's
        /// documentation comment becomes leading trivia, replacing any trivia the node already had.
        /// </summary>
        public void AddEnumeratorMember(AstEnumItem enumMember)
        {
            if (enumMember.Value == null)
            {
                var member = SyntaxFactory.EnumMemberDeclaration(SyntaxFactory.Identifier(enumMember.Identifier));
                member = member.WithLeadingTrivia(SyntaxFactory.Trivia(SyntaxHelpers.GetCoderShellDocumentationCommentTrivia(enumMember.DocumentationComment)));
                _enumMembers = this._enumMembers.Add(member);
            }
            else
            {
                // The full overload is used so that an EqualsValueClause can be supplied; no
                // attribute lists are given.
                EnumMemberDeclarationSyntax member = SyntaxFactory.EnumMemberDeclaration
                    (
                        default(SyntaxList<AttributeListSyntax>),
                        SyntaxFactory.Identifier(enumMember.Identifier),
                        SyntaxFactory.EqualsValueClause
                        (
                            SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal(enumMember.Value))
                        )
                    );
                member = member.WithLeadingTrivia(SyntaxFactory.Trivia(SyntaxHelpers.GetCoderShellDocumentationCommentTrivia(enumMember.DocumentationComment)));
                _enumMembers = this._enumMembers.Add(member);
            }
        }

        /// <summary>
        /// Only when the config is library capable: turns each added-property attribute into a text
        /// entry and joins the entries. It then adds one EnumTypeInfo attribute whose
        /// AttributeDescriptors argument is an array parsed from that text; otherwise the
        /// attributes are left untouched.
        /// </summary>
        protected void AddMetaLibraryDescriptors(VComplexType vType)
        {
            string AttributeContent;

            if (VSolution.Solution.Config.IsLibraryCapable)
            {
                AttributeContent = string.Empty;
                // An enum without added-property attributes has no list, and gives no entries.
                foreach (var propertyAttr in vType.AstNode.AddPropertyAttributes ?? Enumerable.Empty<AstAddPropertyAttribute>())
                {
                    string NodeParam;
                    string PropertyContent;
                    string value = SyntaxHelpers.GetCleanString(propertyAttr.AddedPropertyValue);
                    // The cleaned value picks the first tuple argument: 'Common' adds none,
                    // 'Detailed' adds an OverviewType member built from the raw value, and any
                    // other value names a DescriptorTypeEnum member.
                    if (value == "Common")
                    {
                        NodeParam = string.Empty;
                    }
                    else
                    if (value == "Detailed")
                    {
                        NodeParam = string.Format("OverviewType.{0}, ", propertyAttr.AddedPropertyValue);
                    }
                    else
                    {
                        NodeParam = $"DescriptorTypeEnum.{value}, ";
                    }
                    // For name 'A.B' and value 'X', this yields a '// A:B' line, then
                    // 'Tuple.Create<string, string>(DescriptorTypeEnum.X, @"X"), // end A.B'. Each
                    // comment ends in a newline so it cannot swallow the next entry when the text
                    // is parsed as an expression.
                    PropertyContent = $"// {propertyAttr.AddedPropertyName.Replace(".", ":")}\n    Tuple.Create<string, string>({NodeParam}@\"{propertyAttr.AddedPropertyValue}\"), // end {propertyAttr.AddedPropertyName}\n";

                    // The first entry stands alone and later ones are joined by an extra newline.
                    // With no attributes the text stays empty and the parsed array has no
                    // elements.
                    AttributeContent = AttributeContent == string.Empty ? PropertyContent : AttributeContent + "\n" + PropertyContent;
                }


                var attributeSyntax = SyntaxFactory.SeparatedList<AttributeSyntax>();

                // Arguments are parsed from strings as name:value pairs after the positional type
                // name. Name is always an empty verbatim string and complexity is always
                // TypeComplexityEnum.PrimitiveType.
                attributeSyntax = attributeSyntax.Add(
                SyntaxFactory.Attribute(SyntaxFactory.IdentifierName("EnumTypeInfo"),
                SyntaxFactory.AttributeArgumentList(SyntaxFactory.SeparatedList<AttributeArgumentSyntax>(
                new SyntaxNodeOrToken[] {
                SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression("@\"" +  vType.TypeName + "\"")),
                 SyntaxFactory.Token(SyntaxKind.CommaToken),
                 SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression("Name" + ":" + "@\"" +  "\""))
                , SyntaxFactory.Token(SyntaxKind.CommaToken)
                , SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression("NameSpace" + ":" + "@\"" + vType.DefaultNamespace + "\""))
                , SyntaxFactory.Token(SyntaxKind.CommaToken),
                SyntaxFactory.AttributeArgument(
                    SyntaxFactory.ParseExpression(string.Concat(("complexity"), ":", "TypeComplexityEnum" , ".","PrimitiveType")))
                    , SyntaxFactory.Token(SyntaxKind.CommaToken),

                SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression((string.Concat("AttributeDescriptors", ":", "new Tuple<string,string>[]\n{\n", AttributeContent , "}"))))
                }))));
                // Each call adds another attribute list, so calling this twice gives the enum two
                // EnumTypeInfo attributes.
                this.Attributes = this.Attributes.Add
                    (
                    SyntaxFactory.AttributeList()
                    .WithAttributes
                    (
                    attributeSyntax
                    )
                    );
            }
        }

        protected SyntaxList<AttributeListSyntax> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
            }
        }

        public IEnumerable<string> TypeScriptSources
        {
            get
            {
                // An enum shell produces no TypeScript sources.
                return Enumerable.Empty<string>();
            }
        }


        /// <summary>
        /// These declaration kinds have no enum form, so they return null rather than a node.
        /// </summary>
        public CSharpSyntaxNode OnlineCSharpDeclarationSyntaxNodes
        {
            get
            {
                return null;
            }
        }

        public CSharpSyntaxNode IOnlineCSharpDeclarationSyntaxNodes
        {
            get
            {
                return null;
            }
        }

        public CSharpSyntaxNode IShadowCSharpDeclarationSyntaxNodes
        {
            get
            {
                return null;
            }
        }
        public CSharpSyntaxNode PlainCSharpDeclarationSyntaxNodes
        {
            get
            {
                return null;
            }
        }

        public CSharpSyntaxNode PlainExchangeMethodsPartialCSharpDeclarationSyntaxNodes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the same node as TypeDeclaration, so enum output can be read without the list
        /// wrapper.
        /// </summary>
        public CSharpSyntaxNode EnumCSharpDeclarationSyntaxNodes
        {
            get
            {
                return TypeDeclaration;
            }
        }

        public CSharpSyntaxNode PlcDocumentationTypeDeclarationSyntax
        {
            get
            {
                return null;
            }
        }
    }
}
