/*
 * Builds a block's plain class. While each array member is coded, its properties, constructor
 * parts and copy statements are collected. CreateDeclarations then puts them into one public
 * partial class: first the base builder's property and method list, then this class's own
 * constructed members, then a parameterless public constructor whose body is ConstructStatements.
 * ClearCollectedCode empties what was collected so the same builder can code the block again.
 */
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// The plain class: a property per member with the CLR type of its value, and a constructor
    /// that makes the composed members.
    /// </summary>
    public partial class BuilderPlainer
    {
        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
        }

        public void CodeMember(AstArray array, CoderShellConstructible coderShell, CodeContext context)
        {
            BuildProperties(array);
            BuildConstructor(array);
            BuildCopyPlainToCyclicArray(array);
            BuildCopyPlainMethods(array, _copyToShadowStatements);
        }

        public void CreateDeclarations(VComplexType vtype, CoderShellConstructible coderShell)
        {
            BuildCopyPlainMethods(vtype);

            var constructor = SyntaxFactory.ConstructorDeclaration(TypeName)
                .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                .WithBody(SyntaxFactory.Block(ConstructStatements()));

            DeclarationSyntax = SyntaxFactory.ClassDeclaration(TypeName)
                .WithModifiers(SyntaxFactory.TokenList(
                    SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                    SyntaxFactory.Token(SyntaxKind.PartialKeyword)))
                .WithBaseList(CreateBaseList(ExtendedBaseType(b => b.PlainerTypeName)))
                .WithMembers(base.ConstructMembers().AddRange(ConstructMembers()).Add(constructor))
                .AddAttributeLists(Attributes.ToArray());
        }

        /// <summary>
        /// "public short Speed { get { return _Speed; } set { _Speed = value; } }"
        /// </summary>
        private PropertyDeclarationSyntax MakeVariableProperty(AstVarDeclaration variable)
        {
            var field = SyntaxFactory.IdentifierName(SyntaxHelpers.MakePrivateIdentifier(variable.Identifier));
            // The property has an explicit backing field. For example, a variable Speed gives a
            // property Speed over the field that MakePrivateIdentifier makes from that name. It
            // uses the plain type name of the variable's type and the declaration's access
            // modifier.
            return SyntaxFactory.PropertyDeclaration(SyntaxFactory.ParseTypeName(variable.VarType.PlainerTypeName),
                    SyntaxFactory.Identifier(variable.Identifier))
                .AddModifiers(SyntaxFactory.Token(GetAccessModifier(variable)))
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration,
                        SyntaxFactory.Block(SyntaxFactory.ReturnStatement(field))),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration,
                        SyntaxFactory.Block(SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(
                            SyntaxKind.SimpleAssignmentExpression, field, SyntaxFactory.IdentifierName("value"))))));
        }

        private SyntaxKind MakeAccessModifierToken(AstArray array) => GetAccessModifier(array);

        /// <summary>
        /// Drops what the plain class collected, so the block can be coded again.
        /// </summary>
        internal void ClearCollectedCode()
        {
            // Setting these to default gives empty lists. The base builder's property and method
            // list is not reset here.
            _constructMembers = default(SyntaxList<MemberDeclarationSyntax>);
            _constructStatements = default(SyntaxList<StatementSyntax>);
            _copyToCyclicStatements.Clear();
            _copyToShadowStatements.Clear();
        }
    }
}
