/*
 * Generates the C# interface for an onliner class and adds a LazyCopy method to that onliner. The
 * interface name is the constructible's name with an "I" prefix. BuildTypeDeclaration declares
 * abstract flush methods on the interface, and CodeAddedPropertyMembers adds members for added
 * properties. CreateDeclarations dispatches on the output type. CodeCrossObjects writes LazyCopy
 * into the onliner taken from the coder shell and lists this interface among the onliner's base
 * types. LazyCopy's body is built from lazyCopyStatements as that list stands when
 * CodeCrossObjects runs.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

namespace vortex.compiler.Coding
{
    public partial class BuilderOnlinerInterface : BuilderCSharpBase, IBuilderCSharpCoder, IBuilderCoder
    {
        public static readonly string LazyCopyMethodName = "LazyCopy";
        private static readonly string CopyMethodName;
        private static readonly string CopySourceName;

        /// <summary>
        /// Shared between calls: whatever this list holds when CodeLazyCopyMethods runs becomes the
        /// body of the generated LazyCopy, after the optional base call. If it is empty, LazyCopy
        /// contains only that base call, or nothing at all.
        /// </summary>
        private readonly List<StatementSyntax> lazyCopyStatements = new List<StatementSyntax>();

        public string TypeName
        {
            get
            {
                // For a constructible named "Motor" in namespace "Plant", TypeName is
                // "IMotor" and QualifiedTypeName is "Plant.IMotor", the names members of this type
                // are typed with.
                return "I" + AstConstructible.Name;
            }
        }

        /// <summary>
        /// The interface declaration is stored in IOnlinerTypeDeclarationSyntax, and only this
        /// class can replace it through the private setter.
        /// </summary>
        public TypeDeclarationSyntax DeclarationSyntax
        {
            get
            {
                return IOnlinerTypeDeclarationSyntax;
            }
            private set
            {
                IOnlinerTypeDeclarationSyntax = value;
            }
        }

        public string QualifiedTypeName
        {
            get
            {
                return AstConstructible.Namespace + "." + TypeName;
            }
        }

        public BuilderOnlinerInterface(AstConstructibleBlockNode astConstructible)
                    : base(astConstructible)
        {
        }
        #region IBuilderCSharpCoder
        /// <summary>
        /// Produces no syntax in this builder.
        /// </summary>
        public void CodeConstructible(AstConstructibleBlockNode block)
        {
        }

        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            CodeVMemberMethods(block);
        }

        private void CodeVMemberMethods(AstConstructibleBlockNode block)
        {
            var currentMethods = MemberMethods;

            // AddRange returns the combined list, which is then passed to AddMethods. Existing
            // member methods are kept, and the added-property interface members come after them.
            AddMethods(currentMethods.AddRange(SyntaxHelpers.CreateAddedPropertiesInterface(block)));
        }


        /// <summary>
        /// Produces no syntax in this builder.
        /// </summary>
        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
            
        }

        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
            // LazyCopy is generated on the onliner, not on this interface, so the onliner carries
            // the implementation.
            CodeLazyCopyMethods(vtype, coderShell);
            // Adds the unqualified interface name as a simple base type, which makes the onliner
            // class implement this interface.
            coderShell.GetOnliner().AddInterfacesList(new SeparatedSyntaxList<BaseTypeSyntax>().Add(SyntaxFactory.SimpleBaseType(SyntaxFactory.ParseTypeName(TypeName))));
        }

        public void CreateDeclarations(VComplexType vtype, CoderShellConstructible coderShell)
        {
            // Only the two output types below produce anything; any other output type leaves the
            // builder unchanged.
            switch (vtype.CompilerOutputType)
            {
                case CompilerOutputTypeEnum.Sharp:
                    CodeLazyCopyStatements(vtype);
                    break;
                case CompilerOutputTypeEnum.SourceCSharp:
                    BuildDeclarations();
                    break;
                default: return;
            }
        }
        #endregion
        private void BuildTypeDeclaration()
        {
            // The new modifier is used only when a known type extends the constructible. In that
            // case it hides a FlushOnlineToShadow inherited from that base.
            var memberModifiers = TokenList(Token(SyntaxKind.NewKeyword));
            if (AstConstructible.IsExtendedByKnownType)
            {
                // Declared with a semicolon and no body, as an abstract interface signature, like
                // the two flush methods that follow.
                AddMethod(MethodDeclaration(PredefinedType(Token(SyntaxKind.VoidKeyword)), BuilderOnliner.FlushOnlineToShadowMethodName)
                    .WithParameterList(ParameterList())
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken))
                    .WithModifiers(memberModifiers));
            }
            else
            {
                AddMethod(MethodDeclaration(PredefinedType(Token(SyntaxKind.VoidKeyword)), BuilderOnliner.FlushOnlineToShadowMethodName)
                    .WithParameterList(ParameterList())
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
            }

            // Both plain-side flushes take one parameter named shadow. Its type is the qualified
            // name of the plainer of this constructible's own definition, for example
            // "Plant.MotorPlain" if the plainer reported that name. Neither of these methods gets
            // the new modifier.
            AddMethod(MethodDeclaration(PredefinedType(Token(SyntaxKind.VoidKeyword)), BuilderOnliner.FlushPlainToOnlineMethodName)
                    .WithParameterList(ParameterList(SeparatedList<ParameterSyntax>(new SyntaxNodeOrToken[]{
                        Parameter(
                            Identifier("shadow"))
                        .WithType(
                            IdentifierName(AstConstructible.GetVType().GetConstructibleDefinition().GetPlainer().QualifiedTypeName)
                            .WithTrailingTrivia(
                                TriviaList(
                                    Space)))})))
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
            AddMethod(MethodDeclaration(PredefinedType(Token(SyntaxKind.VoidKeyword)), BuilderOnliner.FlushOnlineToPlainMethodName)
                    .WithParameterList(ParameterList(SeparatedList<ParameterSyntax>(new SyntaxNodeOrToken[]{
                        Parameter(
                            Identifier("shadow"))
                        .WithType(
                            IdentifierName(AstConstructible.GetVType().GetConstructibleDefinition().GetPlainer().QualifiedTypeName)
                            .WithTrailingTrivia(
                                TriviaList(
                                    Space)))})))
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
        }
        /// <summary>
        /// Appends up to two statements for one variable: a call of its CopyMethodName member with
        /// its CopySourceName member as argument, then a call of its LazyCopy. Which statements
        /// appear depends on whether the variable type is built-in and whether it is composed.
        /// </summary>
        private void CodeAssigningLazyCopyMethod(AstVarDeclaration v, List<StatementSyntax> stmts)
        {

            // This is skipped for built-in types.
            if (!v.VarType.IsBuiltIn)
            {
                stmts.Add(ExpressionStatement(InvocationExpression(
               MemberAccessExpression(
                       SyntaxKind.SimpleMemberAccessExpression,
                       IdentifierName(v.Identifier),
                       IdentifierName(CopyMethodName)))
               .WithArgumentList(ArgumentList(SingletonSeparatedList(Argument(
               MemberAccessExpression(
                       SyntaxKind.SimpleMemberAccessExpression,
                       IdentifierName(v.Identifier),
                       IdentifierName(CopySourceName))))))));
            }

            // This is skipped for composed types. A type that is neither built-in nor composed
            // gets both calls, while a built-in composed type gets none.
            if (!v.VarType.IsComposed)
            {
                stmts.Add(ExpressionStatement(InvocationExpression(
               MemberAccessExpression(
                       SyntaxKind.SimpleMemberAccessExpression,
                       IdentifierName(v.Identifier),
                       IdentifierName(LazyCopyMethodName)))));
            }
        }
        /// <summary>
        /// Same rules as the variable overload, applied to the array's element variable v.Var.
        /// </summary>
        private void CodeAssigningLazyCopyMethod(AstArray v, List<StatementSyntax> stmts)
        {

            if (!v.Var.VarType.IsBuiltIn)
            {
                stmts.Add(ExpressionStatement(InvocationExpression(MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, IdentifierName(v.Var.Identifier), IdentifierName(CopyMethodName)))
                    .WithArgumentList(ArgumentList(SingletonSeparatedList(Argument(MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, IdentifierName(v.Var.Identifier), IdentifierName(CopySourceName))))))));
            }

            if (!v.Var.VarType.IsComposed)
            {
                stmts.Add(ExpressionStatement(InvocationExpression(MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, IdentifierName(v.Var.Identifier), IdentifierName(LazyCopyMethodName)))));
            }
        }
        /// <summary>
        /// Emits "public void LazyCopy()", or "public new void LazyCopy()" with a leading
        /// "base.LazyCopy();" when a known type extends the constructible.
        /// </summary>
        private void CodeLazyCopyMethods(VComplexType vtype, CoderShellConstructible coderShell)
        {
            List<SyntaxToken> mtokens = new List<SyntaxToken>();
            List<SyntaxToken> accessTokens = new List<SyntaxToken>();
            accessTokens.Add(Token(SyntaxKind.PublicKeyword));
            List<SyntaxToken> hidingTokens = new List<SyntaxToken>();
            List<StatementSyntax> stmts = new List<StatementSyntax>();
            if (AstConstructible.IsExtendedByKnownType)
            {
                // The base call comes first, so the inherited part is copied before this type's
                // own statements run.
                stmts.Add(ExpressionStatement(InvocationExpression(
                           MemberAccessExpression(
                               SyntaxKind.SimpleMemberAccessExpression,
                               BaseExpression(),
                               IdentifierName(LazyCopyMethodName)))));
                hidingTokens.Add(Token(SyntaxKind.NewKeyword));
            }
            mtokens.AddRange(accessTokens);
            mtokens.AddRange(hidingTokens);
            // Copies the current contents of lazyCopyStatements into the body; statements added
            // later do not appear.
            stmts.AddRange(this.lazyCopyStatements);

            MethodDeclarationSyntax memberDecl = MethodDeclaration(
                    PredefinedType(
                        Token(SyntaxKind.VoidKeyword)),
                    LazyCopyMethodName)
                .WithBody(
                Block(stmts))
                .WithModifiers(
                TokenList(mtokens));

            var onliner = coderShell.GetOnliner();
            var currentMethods = coderShell.GetOnliner().MemberMethods;
            // The method is appended to the onliner's member methods through the combined list, so
            // the methods already present are kept.
            onliner.AddMethods(currentMethods.Add(memberDecl));
        }
    }
}
