/*
 * Generates Roslyn syntax for a shadower type, named "Shadower" plus the constructible's name, and
 * adds matching members to the onliner builder held by the coder shell. Each public property or
 * field, and each array member coded in a property or field context, gets a property declaration
 * on this builder and an onliner property. It also gets copy statements recorded in
 * addedSetterBodies. CodeCrossObjects then builds LazyCopy on the onliner from those recorded
 * statements and gives the onliner a base list naming the shadower type. LazyCopy copies the
 * statements recorded when it is built, so every CodeMember call must come before
 * CodeCrossObjects.
 */
namespace vortex.compiler.Coding
{
    using System.Collections.Generic;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using vortex.compiler.Compiler;
    using vortex.compiler.Parser.Ast;
    using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

    public partial class BuilderShadowerInterface : BuilderCSharpBase, IBuilderCSharpCoder, IBuilderCoder
    {
        /// <summary>
        /// This name is used for the LazyCopy method declared on the onliner and also inside
        /// generated calls such as base.LazyCopy(mem) and child.LazyCopy(mem).
        /// </summary>
        public static readonly string LazyCopyMethodName = "LazyCopy";

        /// <inheritdoc />
        public string TypeName => "Shadower" + AstConstructible.Name;

        /// <inheritdoc />
        public string QualifiedTypeName => AstConstructible.Namespace + "." + TypeName;

        /// <summary>
        /// These names are spliced into the setter statement for built-in members, so a member
        /// named count yields "count.FnCopyFromOnliner(count.FnCopyShadowerShall);".
        /// </summary>
        private readonly string FnCopyFromOnlineAssign = "FnCopyFromOnliner";
        private readonly string FnCopyToOnlineAssign = "FnCopyShadowerShall";
        /// <summary>
        /// Collects copy statements from each coded member in call order, and CreateLazyCopyMethod
        /// reads them to form the LazyCopy body.
        /// </summary>
        private readonly List<StatementSyntax> addedSetterBodies = new List<StatementSyntax>();

        public BuilderShadowerInterface(AstConstructibleBlockNode astConstructible)
            : base(astConstructible)
        {
        }

        /// <inheritdoc />
        public void CodeConstructible(AstConstructibleBlockNode block)
        {
        }

        private void AddAddedPropertiesInterface(AstConstructibleBlockNode block)
        {
            SyntaxList<MemberDeclarationSyntax> members;
            members = GetMembers();
            // SyntaxList is immutable, so AddRange returns a new list that must be stored back
            // through SetMembers, or the added members are lost.
            SetMembers(members.AddRange(SyntaxHelpers.CreateAddedPropertiesInterface(block)));
        }

        /// <inheritdoc />
        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            AddAddedPropertiesInterface(block);
        }

        /// <summary>
        /// Code an AstFieldDeclaration as field
        /// </summary>
        public void CodeMember(AstVarDeclaration member, CoderShellConstructible coderShell, CodeContext context)
        {
            // Variables with a non-public type, or any variable outside a property or field
            // context, produce nothing here: no property, no copy statement and no onliner
            // property.
            if (!member.IsTypePublic || !context.IsPropertyOrField)
            {
                return;
            }

            SyntaxList<MemberDeclarationSyntax> members;
            members = GetMembers();
            SetMembers(members.Add(CreatePropertyDeclaration(member)));
            // Records this member's copy statements for LazyCopy, which is only built later in
            // CodeCrossObjects.
            AddSetterBody(member, this.addedSetterBodies);
            coderShell.GetOnliner().AddMember(CreateOnlinerPropertyDeclaration(member));
        }

        /// <summary>
        /// Code an AstFieldDeclaration as field
        /// </summary>
        public void CodeMember(AstArray member, CoderShellConstructible coderShell, CodeContext context)
        {
            // Unlike variable members, arrays are not filtered on type visibility; only the
            // context is checked.
            if (!context.IsPropertyOrField)
            {
                return;
            }

            SyntaxList<MemberDeclarationSyntax> members;
            members = GetMembers();
            SetMembers(members.Add(CreatePropertyDeclaration(member)));
            AddSetterBody(member, this.addedSetterBodies);
            coderShell.GetOnliner().AddMember(CreateOnlinerPropertyDeclaration(member));
        }

        /// <inheritdoc />
        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
        }

        /// <inheritdoc />
        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
            // LazyCopy must be built after all members are coded, because it takes whatever
            // statements addedSetterBodies holds at this point.
            CreateLazyCopyMethod(vtype, coderShell);
            BuilderOnliner onliner;
            onliner = coderShell.GetOnliner();
            SeparatedSyntaxList<BaseTypeSyntax> baseTypes;
            // A default SeparatedSyntaxList is empty, so the base list passed below holds exactly
            // one entry, the shadower type of vtype's constructible definition.
            baseTypes = default(SeparatedSyntaxList<BaseTypeSyntax>);
            onliner.SetBaseList(baseTypes.Add(SimpleBaseType(ParseTypeName(vtype.GetConstructibleDefinition().GetShadower().TypeName))));
        }

        /// <summary>
        /// Create
        /// </summary>
        public void CreateDeclarations(VComplexType vtype, CoderShellConstructible coderShell)
        {
            // Output types other than these two fall into the default case and create no
            // declarations.
            switch (vtype.CompilerOutputType)
            {
                case CompilerOutputTypeEnum.Pelrebex_V2_Upgrade:
                    CreateUpgradeDeclarations(vtype);
                    break;

                case CompilerOutputTypeEnum.Standard:
                    CreateStandardDeclarations(vtype);
                    break;

                default:
                    break;
            }
        }

        private void CreateInterfaceMethods()
        {
            // The new modifier is applied only when a known type extends this constructible, so
            // that the flush method hides the inherited one.
            var modifiers = TokenList(Token(SyntaxKind.NewKeyword));
            if (AstConstructible.IsExtendedByKnownType)
            {
                AddMember(
                    MethodDeclaration(ParseTypeName("void"), BuilderOnliner.FlushShadowToOnlineMethodName)
                        .WithParameterList(ParseParameterList("(OnlineTable table, OnlineIndex index)"))
                        .WithSemicolonToken(Token(SyntaxKind.SemicolonToken))
                        .WithModifiers(modifiers));
            }
            else
            {
                AddMember(
                    MethodDeclaration(ParseTypeName("void"), BuilderOnliner.FlushShadowToOnlineMethodName)
                        .WithParameterList(ParseParameterList("(OnlineTable table, OnlineIndex index)"))
                        .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
            }

            // CopyToShadow takes the fully qualified shadower type of this constructible as its
            // parameter type, such as Ns.ShadowerOrder for a constructible Order in namespace Ns.
            AddMember(
                MethodDeclaration(ParseTypeName("void"), BuilderOnliner.CopyToShadowMethodName)
                    .WithParameterList(ParseParameterList("(" + AstConstructible.GetVType().GetConstructibleDefinition().GetShadower().QualifiedTypeName + " source)"))
                    .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
        }

        private void AddSetterBody(AstVarDeclaration variable, List<StatementSyntax> statements)
        {
            var type = variable.VarType;
            // The built-in and composed checks are independent, so a type with both flags adds
            // both statements, and a type with neither adds nothing to LazyCopy.
            if (type.IsBuiltIn)
            {
                statements.Add(ParseStatement(variable.Identifier + "."
                    + FnCopyFromOnlineAssign
                    + "(" + variable.Identifier + "."
                    + FnCopyToOnlineAssign + ");"));
            }

            if (type.IsComposed)
            {
                // A composed member named child yields "child.LazyCopy(mem);", delegating the copy
                // to that member's own LazyCopy.
                statements.Add(ParseStatement($"{variable.Identifier}." + LazyCopyMethodName + $"(mem);"));
            }
        }

        private void AddSetterBody(AstArray array, List<StatementSyntax> statements)
        {
            if (array.Var.VarType.IsBuiltIn)
            {
                // The identifier is cast to the element type's onliner type name before being
                // passed to FnCopyFromOnliner inside Array.ForEach.
                statements.Add(ParseStatement("Array.ForEach(FnCopyFromOnliner((" + array.Var.VarType.OnlinerTypeName + ")" + array.Var.Identifier + "), x => x.Add(x));"));
            }

            if (array.Var.VarType.IsComposed)
            {
                statements.Add(ParseStatement("Array.ForEach(((" + array.Var.VarType.OnlinerTypeName + ")" + array.Var.Identifier + "), x => x.Add(x));"));
            }
        }

        private void CreateLazyCopyMethod(VComplexType vtype, CoderShellConstructible coderShell)
        {
            // public LazyShadow LazyCopy()
            string typeName = "LazyShadow";
            List<SyntaxToken> publicModifiers = new List<SyntaxToken>();
            publicModifiers.Add(Token(SyntaxKind.PublicKeyword));
            List<SyntaxToken> newModifiers = new List<SyntaxToken>();
            List<SyntaxToken> modifiers = new List<SyntaxToken>();
            List<StatementSyntax> statements = new List<StatementSyntax>();
            // With an extended known type, LazyCopy hides the inherited method. It also puts the
            // base.LazyCopy(mem) statement ahead of this type's member statements.
            if (AstConstructible.IsExtendedByKnownType)
            {
                newModifiers.Add(Token(SyntaxKind.NewKeyword));
                statements.Add(ParseStatement($"base.{LazyCopyMethodName}(mem);"));
            }

            // Modifiers are emitted in the order public, then new when it is present.
            modifiers.AddRange(publicModifiers);
            modifiers.AddRange(newModifiers);
            // The base call added above stays first, and member statements follow in the order
            // CodeMember recorded them.
            statements.AddRange(this.addedSetterBodies);
            MethodDeclarationSyntax method;
            method = MethodDeclaration(ParseTypeName(typeName), LazyCopyMethodName)
                .WithBody(Block(statements))
                .WithModifiers(TokenList(modifiers));
            var onliner = coderShell.GetOnliner();
            var members = coderShell.GetOnliner().GetMembers();
            // The method goes onto the onliner's member list rather than this builder's, so
            // LazyCopy is generated on the onliner type.
            onliner.SetMembers(members.Add(method));
        }

        /// <summary>
        /// Exposes the shadow type declaration, and only this class can replace it through the
        /// private setter.
        /// </summary>
        public TypeDeclarationSyntax DeclarationSyntax
        {
            get
            {
                return ShadowTypeDeclarationSyntax;
            }

            private set
            {
                ShadowTypeDeclarationSyntax = value;
            }
        }
    }
}
