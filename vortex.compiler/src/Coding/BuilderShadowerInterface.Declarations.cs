/*
 * Builds a block's shadow interface and the onliner's explicit implementations of it. The helpers
 * turn a member, plain or array, into an abstract get-only property typed with its shadow
 * interface name. They also make a matching explicit property that returns the onliner's property
 * of the same name. CreateStandardDeclarations runs CreateInterfaceMethods before it wraps the
 * builder's members into a public partial interface with its attributes. CreateUpgradeDeclarations
 * wraps the same members without that call and without attributes.
 */
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// The shadow interface: one get-only property per member, typed with its shadow interface,
    /// which the onliner implements explicitly.
    /// </summary>
    public partial class BuilderShadowerInterface
    {
        private static PropertyDeclarationSyntax CreatePropertyDeclaration(AstVarDeclaration member) =>
            CreatePropertyDeclaration(member.VarType.ShadowerInterfaceTypeName, member.Identifier);

        private static PropertyDeclarationSyntax CreatePropertyDeclaration(AstArray member) =>
            CreatePropertyDeclaration(member.ShadowerInterfaceTypeName, member.Var.Identifier);

        private static PropertyDeclarationSyntax CreatePropertyDeclaration(string typeName, string identifier) =>
            PropertyDeclaration(ParseTypeName(typeName), Identifier(identifier))
                .AddAccessorListAccessors(AccessorDeclaration(SyntaxKind.GetAccessorDeclaration)
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));

        private PropertyDeclarationSyntax CreateOnlinerPropertyDeclaration(AstVarDeclaration member) =>
            CreateOnlinerPropertyDeclaration(member.VarType.ShadowerInterfaceTypeName, member.Identifier);

        private PropertyDeclarationSyntax CreateOnlinerPropertyDeclaration(AstArray member) =>
            CreateOnlinerPropertyDeclaration(member.ShadowerInterfaceTypeName, member.Var.Identifier);

        /// <summary>
        /// "IShadowInt ShadowerMotor.Speed => Speed;"
        /// </summary>
        private PropertyDeclarationSyntax CreateOnlinerPropertyDeclaration(string typeName, string identifier) =>
            PropertyDeclaration(ParseTypeName(typeName), Identifier(identifier))
                .WithExplicitInterfaceSpecifier(ExplicitInterfaceSpecifier(IdentifierName(TypeName)))
                .WithExpressionBody(ArrowExpressionClause(IdentifierName(identifier)))
                .WithSemicolonToken(Token(SyntaxKind.SemicolonToken));

        /// <summary>
        /// "public partial interface ShadowerMotor : ShadowerBase" with the members and the copy
        /// methods.
        /// </summary>
        private void CreateStandardDeclarations(VComplexType vtype)
        {
            CreateInterfaceMethods();
            // The base clause names the extended type's shadow interface only when the block
            // extends a known type.
            DeclarationSyntax = InterfaceDeclaration(TypeName)
                .WithModifiers(TokenList(Token(SyntaxKind.PublicKeyword), Token(SyntaxKind.PartialKeyword)))
                .WithBaseList(CreateBaseList(ExtendedBaseType(b => b.ShadowerInterfaceTypeName)))
                .WithMembers(GetMembers())
                .AddAttributeLists(Attributes.ToArray());
        }

        /// <summary>
        /// The upgrade output is the interface with the members only.
        /// </summary>
        private void CreateUpgradeDeclarations(VComplexType vtype)
        {
            // There is no CreateInterfaceMethods call and there are no attributes, so only what is
            // already in the member list gets declared.
            DeclarationSyntax = InterfaceDeclaration(TypeName)
                .WithModifiers(TokenList(Token(SyntaxKind.PublicKeyword), Token(SyntaxKind.PartialKeyword)))
                .WithBaseList(CreateBaseList(ExtendedBaseType(b => b.ShadowerInterfaceTypeName)))
                .WithMembers(GetMembers());
        }
    }
}
