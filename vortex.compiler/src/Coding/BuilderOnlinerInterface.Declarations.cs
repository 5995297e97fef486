/*
 * Builds a block's online interface as a Roslyn interface declaration. Each CodeMember call passes
 * a get-only property to AddMethod, typed with the member's online interface type name.
 * BuildDeclarations then takes the MemberMethods list as it stands and wraps it into a public
 * partial interface, so every member must be coded first. CodeLazyCopyStatements walks the block's
 * var sections and puts one lazy-copy statement per member into lazyCopyStatements.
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
    /// The online interface: one get-only property per member, typed with its online interface.
    /// </summary>
    public partial class BuilderOnlinerInterface
    {
        public void CodeMember(AstVarDeclaration member, CoderShellConstructible coderShell, CodeContext context)
        {
            AddMethod(CreateInterfaceProperty(member.VarType.OnlinerInterfaceTypeName, member.Identifier));
        }

        /// <summary>
        /// An array gets the array's own online interface type name and is named by its variable's
        /// identifier.
        /// </summary>
        public void CodeMember(AstArray member, CoderShellConstructible coderShell, CodeContext context)
        {
            AddMethod(CreateInterfaceProperty(member.OnlinerInterfaceTypeName, member.Var.Identifier));
        }

        /// <summary>
        /// The lazy-copy statement of each member of the block's var sections.
        /// </summary>
        private void CodeLazyCopyStatements(VComplexType vtype)
        {
            foreach (var member in AstConstructible.VarDeclarationSection.VarDeclarationGroups
                         .SelectMany(g => g.VarDeclarationList).SelectMany(l => l.VarDeclarations))
            {
                if (member.IsArray)
                {
                    CodeAssigningLazyCopyMethod(member.Array, lazyCopyStatements);
                }
                else
                {
                    CodeAssigningLazyCopyMethod(member, lazyCopyStatements);
                }
            }
        }

        /// <summary>
        /// "public partial interface IMotor : IBase" with the members and the flush methods.
        /// </summary>
        private void BuildDeclarations()
        {
            BuildTypeDeclaration();
            // The interface gets a base clause only when the block extends a known type, and it
            // names that type's online interface. Otherwise CreateBaseList returns null and no
            // base clause is written.
            DeclarationSyntax = InterfaceDeclaration(TypeName)
                .WithModifiers(TokenList(Token(SyntaxKind.PublicKeyword), Token(SyntaxKind.PartialKeyword)))
                .WithBaseList(CreateBaseList(ExtendedBaseType(b => b.OnlinerInterfaceTypeName)))
                .WithMembers(MemberMethods)
                .AddAttributeLists(Attributes.ToArray());
        }

        /// <summary>
        /// It has no modifiers because interface members are public by default. The semicolon makes
        /// the get accessor abstract.
        /// </summary>
        private static PropertyDeclarationSyntax CreateInterfaceProperty(string typeName, string identifier) =>
            PropertyDeclaration(ParseTypeName(typeName), Identifier(identifier))
                .AddAccessorListAccessors(AccessorDeclaration(SyntaxKind.GetAccessorDeclaration)
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
    }
}
