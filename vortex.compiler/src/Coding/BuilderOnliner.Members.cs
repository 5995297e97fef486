using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// The onliner's set-up for a block, its member helpers and the members of its class.
    /// </summary>
    public partial class BuilderOnliner
    {
        /// <summary>
        /// The block's base and interfaces, its library descriptors, the connector members and
        /// the exchange methods every onliner has.
        /// </summary>
        public void CodeConstructible(AstConstructibleBlockNode block)
        {
            AddBaseTypes(SyntaxHelpers.CreateExtendBlockWithAdapterInterfaces(block));
            AddMetaLibraryDescriptors(block.GetVType());

            CreateConnectorMembers();
            CreateVortexerObjectMembers();
            CreateNameMembers();
            CodeFirstPlainShadowingStatement();
            CreateMarshallingMethodDefinitions();
            CreateOnlineMethodDefinitions();
            CreateCopyFromShadowToConnectedMethodDefinitions();
            CreatePlainToNonconnectedCopyMethodDefinition();
            CreatePlainExchangeMethodDefinitions();
        }

        SyntaxList<MemberDeclarationSyntax> GetMemberDeclarationSyntaxList() => GetMembers();

        void SetMemberDeclarationSyntaxList(SyntaxList<MemberDeclarationSyntax> members) => SetMembers(members);

        void AddPublicMethodDeclarationSyntax(MemberDeclarationSyntax member) => AddMember(member);

        SyntaxKind SyntaxMemberKinds(AstVarDeclaration item) => GetAccessModifier(item);

        /// <summary>
        /// A member with CLR attributes gets them on its property.
        /// </summary>
        PropertyDeclarationSyntax CreateOnlinerMemberProperty(AstVarDeclaration item) =>
            item.ClrAttributes.Count > 0
                ? CreateAttributedMemberProperty(item, SyntaxHelpers.CreateAttributeSyntax(item.ClrAttributes))
                : CreateMemberProperty(item);

        /// <summary>
        /// "public OnlinerInt[] Values { get { return _Values; } }"
        /// </summary>
        PropertyDeclarationSyntax CodeStaticArrayPropertyProxy(AstArray astArray) =>
            SyntaxFactory.PropertyDeclaration(
                    SyntaxFactory.ParseTypeName(astArray.OnlinerTypeName),
                    SyntaxFactory.Identifier(astArray.Var.Identifier))
                .AddModifiers(SyntaxFactory.Token(GetAccessModifier(astArray)))
                .AddAccessorListAccessors(SyntaxFactory.AccessorDeclaration(
                    SyntaxKind.GetAccessorDeclaration,
                    SyntaxFactory.Block(SyntaxFactory.ReturnStatement(
                        SyntaxFactory.IdentifierName(SyntaxHelpers.MakePrivateIdentifier(astArray.Var.Identifier))))));

        /// <summary>
        /// The private field behind the array property.
        /// </summary>
        void CodeStaticArrayVariables(AstArray astArray)
        {
            SetMemberDeclarationSyntaxList(GetMemberDeclarationSyntaxList().Add(
                SyntaxHelpers.GetPrivateField(SyntaxHelpers.MakePrivateIdentifier(astArray.Var.Identifier), astArray.OnlinerTypeName)));
        }

        /// <summary>
        /// Base members, the coded members, the added properties, both constructors and the
        /// methods of the block.
        /// </summary>
        IEnumerable<MemberDeclarationSyntax> WithConnectorMembers(VComplexType vtype)
        {
            var members = SyntaxHelpers.AddBaseMembers(AstConstructible);
            members = members.AddRange(GetMemberDeclarationSyntaxList());
            members = members.AddRange(AddedPropertyMembers);
            members = AddOnlineConstructor(vtype, members);
            members = AddConstructor(vtype, members);
            return members.AddRange(mMethodDeclarations);
        }

        /// <summary>
        /// The partial class that holds the plain exchange methods of the onliner.
        /// </summary>
        void CodeAsPlainExchangeDeclarations(VComplexType vtype)
        {
            PlainExchangeMethodsDeclarationSyntax = SyntaxFactory.ClassDeclaration(vtype.TypeName)
                .WithModifiers(SyntaxFactory.TokenList(
                    SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                    SyntaxFactory.Token(SyntaxKind.PartialKeyword)))
                .WithMembers(SyntaxFactory.List<MemberDeclarationSyntax>(
                    GetMemberDeclarationSyntaxList().OfType<MethodDeclarationSyntax>()
                        .Where(m => m.Identifier.Text == FlushPlainToOnlineMethodName
                                    || m.Identifier.Text == FlushOnlineToPlainMethodName)));
        }
    }
}
