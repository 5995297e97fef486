/*
 * Builds the Roslyn syntax for the onliner C# class of one constructible AST block. Statements
 * collect in two immutable lists: the plain-to-shadow list becomes the body of the constructor
 * that takes parameters, and the online-to-plain list becomes the body of the parameterless one.
 * Field, property and method declarations go to the base class's member list or to
 * mMethodDeclarations. Each constructor reads its list when it is built, so every statement must
 * be added before then. CreateDeclarations picks the output shape from the type's
 * CompilerOutputType, and the Online path assembles the class and stores it in DeclarationSyntax.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Linq;
using Vortex.Connector;
using Vortex.Localizations.Abstractions;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Coding
{
    public partial class BuilderOnliner : BuilderCSharpBase, IBuilderCSharpCoder, IBuilderCoder
    {
        /// <summary>
        /// Identifier given to the method emitted by
        /// CreateCopyFromShadowToConnectedMethodDefinitions.
        /// </summary>
        static public readonly string CopyToShadowMethodName = "CopyPlainToShadow";

        /// <summary>
        /// Used as the name of the method emitted by CreateMarshallingMethodDefinitions.
        /// </summary>
        static public readonly string FlushShadowToOnlineMethodName = "FlushShadowToOnline";
        /// <summary>
        /// Used as the name of the method emitted by CreatePlainToNonconnectedCopyMethodDefinition.
        /// </summary>
        static public readonly string FlushPlainToOnlineMethodName = "FlushPlainToOnline";

        /// <summary>
        /// Used as the name of the method emitted by CreateOnlineMethodDefinitions.
        /// </summary>
        static public readonly string FlushOnlineToShadowMethodName = "FlushOnlineToShadow";
        /// <summary>
        /// Used as the name of the method emitted by CreatePlainExchangeMethodDefinitions.
        /// </summary>
        static public readonly string FlushOnlineToPlainMethodName = "FlushOnlineToPlain";

        /// <summary>
        /// Body statements for the constructor built by AddOnlineConstructor. SyntaxList is a
        /// struct, so the field starts as an empty list and Add works on it without initialisation.
        /// </summary>
        SyntaxList<StatementSyntax> mPlainToShadowLoadingStatements;
        /// <summary>
        /// Body statements for the parameterless constructor built by AddConstructor; filled only
        /// through AssetPhase2Code.
        /// </summary>
        SyntaxList<StatementSyntax> mOnlineToPlainLoadingStatements;

        /// <summary>
        /// Methods produced by CodeMethod, kept in the order they were generated.
        /// </summary>
        List<MethodDeclarationSyntax> mMethodDeclarations = new List<MethodDeclarationSyntax>();
        string mInterfaceOnlyTypeName = typeof(ITranslator).FullName;


        /// <summary>
        /// All state beyond the base class starts empty; the statement lists fill as the Code and
        /// Create methods run.
        /// </summary>
        public BuilderOnliner(AstConstructibleBlockNode astConstructible) : base(astConstructible)
        {
        }

        #region Asset Statement List helpers

        /// <summary>
        /// SyntaxList is immutable, so these getter and setter pairs are how every append or insert
        /// reads the list, gets a new one back and stores it.
        /// </summary>
        SyntaxList<StatementSyntax> GetPlainShadowingStatementsList()
        {
            return mPlainToShadowLoadingStatements;
        }

        void SetPlainShadowingStatementSyntaxList(SyntaxList<StatementSyntax> statements)
        {
            mPlainToShadowLoadingStatements = statements;
        }

        SyntaxList<StatementSyntax> GetOnlineToPlainLoadingStatementList()
        {
            return mOnlineToPlainLoadingStatements;
        }

        void SetOnlineToPlainLoadingStatementList(SyntaxList<StatementSyntax> statements)
        {
            mOnlineToPlainLoadingStatements = statements;
        }

        /// <summary>
        /// Appends to the plain-to-shadow list. Add returns a new list, so the write back through
        /// the setter is what keeps the statement; without it the call would change nothing.
        /// </summary>
        void AssetPhase1Code(StatementSyntax statementSyntax)
        {
            SyntaxList<StatementSyntax> statements = GetPlainShadowingStatementsList();
            SetPlainShadowingStatementSyntaxList(statements.Add(statementSyntax));
        }

        /// <summary>
        /// Inserts at a position, shifting the statements already there. Every caller here passes
        /// 0, so the statement inserted last runs first: after CreateConnectorMembers and then
        /// CreateNameMembers, the name statement comes before the connector one.
        /// </summary>
        void AssetPhase1Code(int index, StatementSyntax statement)
        {
            SyntaxList<StatementSyntax> statements = GetPlainShadowingStatementsList();
            SetPlainShadowingStatementSyntaxList(statements.Insert(index, statement));
        }

        /// <summary>
        /// Appends to the online-to-plain list after logging the type name and the statement's full
        /// text at verbose level. No insert form exists for this list, so its order is the order of
        /// the calls.
        /// </summary>
        void AssetPhase2Code(StatementSyntax statementSyntax)
        {
            Reporter.Instance.Verbose("onlineer" + TypeName + " END ..." + statementSyntax.ToFullString());
            SyntaxList<StatementSyntax> statements = GetOnlineToPlainLoadingStatementList();
            SetOnlineToPlainLoadingStatementList(statements.Add(statementSyntax));
        }
        #endregion

        #region Asset - Interface Members
        /// <summary>
        /// Public entry point that hands the block straight to CodeAstAddedProperties.
        /// </summary>
        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            CodeAstAddedProperties(block);
        }

        /// <summary>
        /// Adds the block's generated added properties to the base's AddedPropertyMembers. Then,
        /// for each added-property attribute, it emits one assignment statement into each of the
        /// two constructor lists.
        /// </summary>
        void CodeAstAddedProperties(AstConstructibleBlockNode block)
        {
            // Read, AddRange and write back, because the member list is immutable.
            var members = AddedPropertyMembers;
            AddedPropertyMembers = members.AddRange(SyntaxHelpers.CreateAddedOnlinerProperties(block));

            // Without attributes only the properties are added and neither constructor gets
            // assignment statements.
            if (block.AddPropertyAttributes == null)
                return;

            foreach (var attr in block.AddPropertyAttributes)
            {
                // Skips one case: a FirstStatements attribute whose value is null or empty, on a
                // block that extends a type marked NotKnowable. The as string cast makes any value
                // that is not a string count as empty, so a value of 5 is skipped just like "".
                if (attr.AddedPropertyName == "FirstStatements" &&
                    string.IsNullOrEmpty(attr.AddedPropertyValue as string) &&
                    block.IsExtended && block.VTypeExtended != null &&
                    block.VTypeExtended.Knowable == KnowableEnum.NotKnowable)
                {
                    continue;
                }

                // The same assignment is built twice so that each list holds its own node. Within
                // each list the statements follow the attribute order.
                AssetPhase2Code(SyntaxHelpers.CreateAssignValueExpression(attr.AddedPropertyName, attr.AddedPropertyValue));
                AssetPhase1Code(SyntaxHelpers.CreateAssignValueExpression(attr.AddedPropertyName, attr.AddedPropertyValue));
            }
        }

        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
        }
        #endregion

        #region Asset member code gen

        /// <summary>
        /// For a block not extended by a known type, adds a protected property and a public method
        /// typed by BaseVortexConnectorInterface. In every case it inserts a statement at the front
        /// of the plain-to-shadow list.
        /// </summary>
        void CreateConnectorMembers()
        {
            // Extended blocks get only the constructor statement; the property and method are
            // emitted only when no known type is extended.
            if (!AstConstructible.IsExtendedByKnownType)
            {
                PropertyDeclarationSyntax property = SyntaxHelpers.CreateProtectedProperty("", TypeHelper.BaseVortexConnectorInterface);
                AddPublicMethodDeclarationSyntax(property);

                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(TypeHelper.BaseVortexConnectorInterface), "");
                // The method body is a block holding exactly one parsed statement.
                StatementSyntax[] statements = new StatementSyntax[1];
                statements[0] = SyntaxFactory.ParseStatement("");
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
            }

            // Inserting at 0 puts this statement ahead of everything already in the list,
            // including FirstStatements assignments added earlier.
            StatementSyntax statementSyntax = SyntaxFactory.ParseStatement("");
            AssetPhase1Code(0, statementSyntax);
        }

        /// <summary>
        /// Same pattern as CreateConnectorMembers, with members typed by
        /// BaseVortexerObjectInterface and another statement inserted at the front.
        /// </summary>
        void CreateVortexerObjectMembers()
        {
            if (!AstConstructible.IsExtendedByKnownType)
            {
                PropertyDeclarationSyntax property = SyntaxHelpers.CreateProtectedProperty("", TypeHelper.BaseVortexerObjectInterface);
                AddPublicMethodDeclarationSyntax(property);

                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(TypeHelper.BaseVortexerObjectInterface), "");
                StatementSyntax[] statements = new StatementSyntax[1];
                statements[0] = SyntaxFactory.ParseStatement("");
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
            }

            StatementSyntax statementSyntax = SyntaxFactory.ParseStatement("");
            AssetPhase1Code(0, statementSyntax);
        }

        /// <summary>
        /// Same pattern again, with the property and method typed as System.String and a third
        /// front-inserted statement.
        /// </summary>
        void CreateNameMembers()
        {
            if (!AstConstructible.IsExtendedByKnownType)
            {
                PropertyDeclarationSyntax property = SyntaxHelpers.CreateProtectedProperty("", typeof(string).FullName);
                AddPublicMethodDeclarationSyntax(property);

                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(typeof(string).FullName), "");
                StatementSyntax[] statements = new StatementSyntax[1];
                statements[0] = SyntaxFactory.ParseStatement("");
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
            }

            StatementSyntax statementSyntax = SyntaxFactory.ParseStatement("");
            AssetPhase1Code(0, statementSyntax);
        }

        /// <summary>
        /// Only inserts a statement at index 0. If it runs after the Create*Members methods, its
        /// statement becomes the first one in the online constructor.
        /// </summary>
        void CodeFirstPlainShadowingStatement()
        {
            StatementSyntax statement = SyntaxFactory.ParseStatement("");
            AssetPhase1Code(0, statement);
        }

        /// <summary>
        /// Emits the FlushShadowToOnline method with two statements, the first built around
        /// BuilderShadowerInterface.LazyCopyMethodName. The two branches differ only in modifiers.
        /// </summary>
        void CreateMarshallingMethodDefinitions()
        {
            if (AstConstructible.IsExtendedByKnownType)
            {
                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(""),
                        FlushShadowToOnlineMethodName)
                    .WithParameterList(SyntaxFactory.ParseParameterList(""));
                StatementSyntax[] statements = new StatementSyntax[2];
                statements[0] = SyntaxFactory.ParseStatement("" + BuilderShadowerInterface.LazyCopyMethodName + "");
                statements[1] = SyntaxFactory.ParseStatement("");
                // Extended types also get the new modifier, which hides a same-named inherited
                // member. Without it the C# compiler warns that the member hides the inherited
                // one.
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(
                            SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                            SyntaxFactory.Token(SyntaxKind.NewKeyword))));
            }
            else
            {
                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(""),
                        FlushShadowToOnlineMethodName)
                    .WithParameterList(SyntaxFactory.ParseParameterList(""));
                StatementSyntax[] statements = new StatementSyntax[2];
                statements[0] = SyntaxFactory.ParseStatement("" + BuilderShadowerInterface.LazyCopyMethodName + "");
                statements[1] = SyntaxFactory.ParseStatement("");
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
            }
        }

        /// <summary>
        /// Emits FlushOnlineToShadow. Here the lazy-copy call from BuilderOnlinerInterface is the
        /// second statement, the reverse of the order in the shadow-to-online method.
        /// </summary>
        private void CreateOnlineMethodDefinitions()
        {
            if (AstConstructible.IsExtendedByKnownType)
            {
                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(""),
                        FlushOnlineToShadowMethodName)
                    .WithParameterList(SyntaxFactory.ParseParameterList(""));
                StatementSyntax[] statements = new StatementSyntax[2];
                statements[0] = SyntaxFactory.ParseStatement("");
                statements[1] = SyntaxFactory.ParseStatement("" + BuilderOnlinerInterface.LazyCopyMethodName + "");
                // As in the marshalling method, new is added only when a known type is extended.
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(
                            SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                            SyntaxFactory.Token(SyntaxKind.NewKeyword))));
            }
            else
            {
                MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(""),
                        FlushOnlineToShadowMethodName)
                    .WithParameterList(SyntaxFactory.ParseParameterList(""));
                StatementSyntax[] statements = new StatementSyntax[2];
                statements[0] = SyntaxFactory.ParseStatement("");
                statements[1] = SyntaxFactory.ParseStatement("" + BuilderOnlinerInterface.LazyCopyMethodName + "");
                AddPublicMethodDeclarationSyntax(
                    method.WithBody(SyntaxFactory.Block(statements))
                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
            }
        }

        /// <summary>
        /// Emits CopyPlainToShadow. Its parameter list text is built around the qualified name of
        /// the plainer type, taken from the block's VType definition, and its single statement is
        /// built around BuilderPlainer.CopyPlainToShadowMethodName. It gets public only, never new.
        /// </summary>
        private void CreateCopyFromShadowToConnectedMethodDefinitions()
        {
            MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(""),
                    CopyToShadowMethodName)
                .WithParameterList(SyntaxFactory.ParseParameterList(
                    "" + AstConstructible.GetVType().GetConstructibleDefinition().GetPlainer().QualifiedTypeName + ""));
            StatementSyntax[] statements = new StatementSyntax[1];
            statements[0] = SyntaxFactory.ParseStatement("" + BuilderPlainer.CopyPlainToShadowMethodName + "");
            AddPublicMethodDeclarationSyntax(
                method.WithBody(SyntaxFactory.Block(statements))
                    .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
        }

        /// <summary>
        /// Emits FlushPlainToOnline, taking the same plainer-typed parameter text. Its first
        /// statement is built around BuilderPlainer.CopyPlainToCyclicMethodName.
        /// </summary>
        private void CreatePlainToNonconnectedCopyMethodDefinition()
        {
            MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(""),
                    FlushPlainToOnlineMethodName)
                .WithParameterList(SyntaxFactory.ParseParameterList(
                    "" + AstConstructible.GetVType().GetConstructibleDefinition().GetPlainer().QualifiedTypeName + ""));
            StatementSyntax[] statements = new StatementSyntax[2];
            statements[0] = SyntaxFactory.ParseStatement("" + BuilderPlainer.CopyPlainToCyclicMethodName + "");
            statements[1] = SyntaxFactory.ParseStatement("");
            AddPublicMethodDeclarationSyntax(
                method.WithBody(SyntaxFactory.Block(statements))
                    .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
        }

        /// <summary>
        /// Emits FlushOnlineToPlain with the same plainer-typed parameter text.
        /// </summary>
        void CreatePlainExchangeMethodDefinitions()
        {
            MethodDeclarationSyntax method = SyntaxFactory.MethodDeclaration(
                    SyntaxFactory.ParseTypeName(""),
                    FlushOnlineToPlainMethodName)
                .WithParameterList(SyntaxFactory.ParseParameterList(
                    "" + AstConstructible.GetVType().GetConstructibleDefinition().GetPlainer().QualifiedTypeName + ""));
            StatementSyntax[] statements = new StatementSyntax[2];
            statements[0] = SyntaxFactory.ParseStatement("");
            // This call passes an identifier named plain, so it relies on that name being in scope
            // in the generated method.
            statements[1] = SyntaxFactory.ParseStatement("" + BuilderPlainer.CopyCyclicToPlainMethodName + "(plain)");
            AddPublicMethodDeclarationSyntax(
                method.WithBody(SyntaxFactory.Block(statements))
                    .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword))));
        }
        #endregion

        #region Asset Members

        /// <summary>
        /// A constant of a built-in type also gets a readonly field. Every variable, constant or
        /// not, gets a private field and a property through CodeGetInstanceMethod.
        /// </summary>
        public void CodeMember(AstVarDeclaration var, CoderShellConstructible coderShell, CodeContext context)
        {
            if (context.IsConstant && var.VarType.IsBuiltIn)
            {
                CodeMemberProperty(var, context);
            }

            CodeGetInstanceMethod(var, context);
        }

        /// <summary>
        /// Adds a public readonly field typed by PlainerTypeName and named "m" plus the identifier,
        /// so Speed becomes mSpeed. If the factory returns null, nothing is added.
        /// </summary>
        void CodeMemberProperty(AstVarDeclaration varDeclaration, CodeContext context)
        {
            object member = TypeHelper.DecoratedMemberNameFactory(varDeclaration);

            if (member != null)
            {
                // The member list is read first and the new list is written back after Add,
                // because SyntaxList is immutable.
                SyntaxList<MemberDeclarationSyntax> memberDeclarationList = GetMemberDeclarationSyntaxList();

                // A default SyntaxList means the field carries no attributes.
                SyntaxList<AttributeListSyntax> attributeListSyntax = default(SyntaxList<AttributeListSyntax>);

                SyntaxTokenList syntaxTokenList = SyntaxFactory.TokenList(
                            SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                            SyntaxFactory.Token(SyntaxKind.ReadOnlyKeyword));

                TypeSyntax typeSyntax = SyntaxFactory.ParseTypeName(varDeclaration.VarType.PlainerTypeName);

                VariableDeclaratorSyntax[] variableDeclaratorSyntaxArray = new VariableDeclaratorSyntax[1];
                // The initializer is the factory result's ToString() parsed as an expression, so
                // that text must form a valid C# expression.
                variableDeclaratorSyntaxArray[0] = SyntaxFactory.VariableDeclarator(
                    SyntaxFactory.Identifier("m" + varDeclaration.Identifier),
                    null,
                    (member != null) ? SyntaxFactory.EqualsValueClause(SyntaxFactory.ParseExpression(member.ToString())) : null);

                SetMemberDeclarationSyntaxList(memberDeclarationList.Add(
                    SyntaxFactory.FieldDeclaration(
                        attributeListSyntax,
                        syntaxTokenList,
                        SyntaxFactory.VariableDeclaration(
                            typeSyntax,
                            SyntaxFactory.SeparatedList(variableDeclaratorSyntaxArray)))));
            }
        }

        /// <summary>
        /// An array member gets a proxy property carrying its doc comment, and then its static
        /// array variables.
        /// </summary>
        public void CodeMember(AstArray array, CoderShellConstructible coderShell, CodeContext context)
        {
            CodeArray(array);
            CodeStaticArrayVariables(array);
        }

        /// <summary>
        /// The doc comment comes from astArray.Var.DocumentationComment. A null array or a null Var
        /// leaves it null, and null is what then reaches CleanDocumentComment.
        /// </summary>
        private void CodeArray(AstArray astArray)
        {
            SyntaxList<MemberDeclarationSyntax> memberDeclarationList = GetMemberDeclarationSyntaxList();

            PropertyDeclarationSyntax property = CodeStaticArrayPropertyProxy(astArray);

            SyntaxTrivia[] items = new SyntaxTrivia[1];

            string docComment = null;
            if (astArray != null)
            {
                var variable = astArray.Var;
                if (variable != null)
                {
                    docComment = variable.DocumentationComment;
                }
            }

            items[0] = SyntaxFactory.Comment(SyntaxHelpers.CleanDocumentComment(docComment));

            // WithLeadingTrivia replaces the property's existing leading trivia with the single
            // comment item.
            SetMemberDeclarationSyntaxList(memberDeclarationList.Add(property.WithLeadingTrivia(items)));
        }

        /// <summary>
        /// Appends two members: a private field named through MakePrivateIdentifier and typed by
        /// OnlinerTypeName, then the property from CreateOnlinerMemberProperty with the variable's
        /// doc comment as leading trivia.
        /// </summary>
        void CodeGetInstanceMethod(AstVarDeclaration var, CodeContext context)
        {
            SyntaxList<MemberDeclarationSyntax> memberDeclarationSyntaxList = GetMemberDeclarationSyntaxList();
            SetMemberDeclarationSyntaxList(memberDeclarationSyntaxList.Add(
                SyntaxHelpers.GetPrivateField(SyntaxHelpers.MakePrivateIdentifier(var.Identifier), var.VarType.OnlinerTypeName)));

            // The list must be read again here because the Set call replaced it. Adding to the
            // earlier copy would drop the field just added.
            memberDeclarationSyntaxList = GetMemberDeclarationSyntaxList();

            PropertyDeclarationSyntax property = CreateOnlinerMemberProperty(var);
            SyntaxTrivia[] items = new SyntaxTrivia[1];
            items[0] = SyntaxFactory.Comment(SyntaxHelpers.CleanDocumentComment(var.DocumentationComment));
            SetMemberDeclarationSyntaxList(memberDeclarationSyntaxList.Add(property.WithLeadingTrivia(items)));
        }

        /// <summary>
        /// Builds a get-only property typed by OnlinerTypeName, with the modifier that
        /// SyntaxMemberKinds picks. Its getter returns the field whose name MakePrivateIdentifier
        /// gives, the same name CodeGetInstanceMethod uses for the field.
        /// </summary>
        private PropertyDeclarationSyntax CreateMemberProperty(AstVarDeclaration item)
        {
            PropertyDeclarationSyntax property = SyntaxFactory.PropertyDeclaration(
                SyntaxFactory.ParseTypeName(item.VarType.OnlinerTypeName),
                SyntaxFactory.Identifier(item.Identifier));

            property = property.AddModifiers(SyntaxFactory.Token(SyntaxMemberKinds(item)));

            AccessorDeclarationSyntax getter = SyntaxFactory.AccessorDeclaration(
                SyntaxKind.GetAccessorDeclaration,
                SyntaxFactory.Block(
                    SyntaxFactory.ReturnStatement(
                        SyntaxFactory.IdentifierName(SyntaxHelpers.MakePrivateIdentifier(item.Identifier)))));

            return property.AddAccessorListAccessors(getter);
        }

        /// <summary>
        /// Static variant that always uses public and adds the given attribute list. Its getter
        /// body is parsed from text built around the private identifier rather than built node by
        /// node.
        /// </summary>
        private static PropertyDeclarationSyntax CreateAttributedMemberProperty(AstVarDeclaration item, AttributeListSyntax attribute)
        {
            PropertyDeclarationSyntax property = SyntaxFactory.PropertyDeclaration(
                SyntaxFactory.ParseTypeName(item.VarType.OnlinerTypeName),
                SyntaxFactory.Identifier(item.Identifier));

            property = property.AddAttributeLists(attribute);
            property = property.AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword));

            StatementSyntax statement = SyntaxFactory.ParseStatement(
                "" + SyntaxHelpers.MakePrivateIdentifier(item.Identifier) + "");

            AccessorDeclarationSyntax getter = SyntaxFactory.AccessorDeclaration(
                SyntaxKind.GetAccessorDeclaration,
                SyntaxFactory.Block(statement));

            return property.AddAccessorListAccessors(getter);
        }
        #endregion

        #region Interface Members

        /// <summary>
        /// Emits a wrapper method only when the return type, if there is one, and every VAR_INPUT
        /// parameter are built-in. Otherwise it returns early and leaves mMethodDeclarations
        /// unchanged. Groups of other types are ignored.
        /// </summary>
        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
            string inputTypeDeclarations = string.Empty;
            string inputTypeConversions = string.Empty;

            // A null Returns means no return value, so the method is declared void further down.
            if (methodDeclaration.Returns != null)
            {
                if (!methodDeclaration.Returns.IsBuiltIn)
                {
                    return;
                }
            }

            foreach (var varDeclarationGroup in methodDeclaration.VarDeclarationSection.VarDeclarationGroups)
            {
                if (varDeclarationGroup.GroupType != VarDeclarationGroupTypeEnumerator.VAR_INPUT)
                {
                    continue;
                }

                foreach (var varDeclarationList in varDeclarationGroup.VarDeclarationList)
                {
                    foreach (AstVarDeclaration varDeclaration in varDeclarationList.VarDeclarations)
                    {
                        if (!varDeclaration.VarType.IsBuiltIn)
                        {
                            return;
                        }

                        // The first parameter starts both strings without a leading comma, and
                        // later ones are prefixed with ", ". Each declaration joins the type name,
                        // a fixed separator and the identifier. With inputs a and b, the
                        // conversion text is "a, b".
                        if (string.IsNullOrEmpty(inputTypeDeclarations))
                        {
                            inputTypeDeclarations = string.Concat(varDeclaration.VarType.PlainerTypeName, "1xxi", varDeclaration.Identifier);
                            // The ?? covers only the first slot. In later slots string.Concat
                            // already treats a null identifier as empty.
                            inputTypeConversions = varDeclaration.Identifier ?? "";
                        }
                        else
                        {
                            inputTypeDeclarations = string.Concat(
                                inputTypeDeclarations,
                                ", ",
                                varDeclaration.VarType.PlainerTypeName,
                                "1xxi",
                                varDeclaration.Identifier);

                            inputTypeConversions = string.Concat(
                                inputTypeConversions,
                                ", ",
                                varDeclaration.Identifier);
                        }
                    }
                }
            }

            // With the method name Foo and no inputs, this gives "Convert.ToFoo()".
            string conversionMethod = string.Concat("Convert.To", methodDeclaration.Name, "(", inputTypeConversions, ")");
            string masterInvocation = string.Empty;

            // With no return value, the body is just the call followed by a semicolon.
            if (methodDeclaration.Returns == null)
            {
                masterInvocation = conversionMethod + ";";
            }
            else
            {
                // By default the call result goes into a local y of the return type. The switch
                // replaces this text for the listed built-in type names, and every other name
                // keeps the y form.
                masterInvocation = string.Concat("", methodDeclaration.Returns.PlainerTypeName, " y = ", conversionMethod, ";");

                switch (methodDeclaration.Returns.BuiltInTypeName)
                {
                    case "BUILTIN_TYPE_1":
                    case "BUILTIN_TYPE_2":
                    case "BUILTIN_TYPE_3":
                        masterInvocation = string.Concat("", methodDeclaration.Returns.PlainerTypeName, "", conversionMethod, "");
                        break;

                    case "BUILTIN_TYPE_4":
                    case "BUILTIN_TYPE_5":
                    case "BUILTIN_TYPE_6":
                    case "BUILTIN_TYPE_7":
                        masterInvocation = string.Concat("", conversionMethod, "");
                        break;

                    default:
                        break;
                }
            }

            // The return type is PlainerTypeName or void, and the parameter list is parsed from
            // the joined declaration text.
            MethodDeclarationSyntax methodDeclarationSyntax =
                SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(methodDeclaration.Returns != null ?
                            methodDeclaration.Returns.PlainerTypeName : "void"),
                        methodDeclaration.Name)
                    .WithParameterList(SyntaxFactory.ParseParameterList("" + inputTypeDeclarations + ""));

            // The whole body is one statement parsed from masterInvocation. Roslyn's parser
            // reports diagnostics rather than throwing on bad text, so a malformed string still
            // yields a node.
            StatementSyntax[] statements = new StatementSyntax[1];
            statements[0] = SyntaxFactory.ParseStatement(masterInvocation);

            methodDeclarationSyntax = methodDeclarationSyntax
                .WithBody(SyntaxFactory.Block(statements))
                .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)));

            // Stored only in mMethodDeclarations; nothing is added to the member list here.
            mMethodDeclarations.Add(methodDeclarationSyntax);
        }

        /// <summary>
        /// Builds the parameterless constructor whose body is the online-to-plain list as it stands
        /// at this call. Statements added through AssetPhase2Code after this call do not appear in
        /// it. The access modifier comes from GetAccessModifier.
        /// </summary>
        private SyntaxList<MemberDeclarationSyntax> AddConstructor(VComplexType vtype, SyntaxList<MemberDeclarationSyntax> memberAccumulator)
        {
            ConstructorDeclarationSyntax constructorDeclarationSyntax =
                SyntaxFactory.ConstructorDeclaration(vtype.TypeName)
                    .WithBody(SyntaxFactory.Block(GetOnlineToPlainLoadingStatementList()));

            ConstructorDeclarationSyntax constructorDeclarationSyntax2 = constructorDeclarationSyntax.WithModifiers(
                SyntaxFactory.TokenList(
                    SyntaxFactory.Token(GetAccessModifier(vtype, null))));

            ConstructorDeclarationSyntax constructorDeclarationSyntax3 = constructorDeclarationSyntax2;
            // Same base-initializer rule as the online constructor, but this constructor declares
            // no parameters of its own, so it passes none.
            if (!AstConstructible.IsExtendedByKnownType)
            {
                constructorDeclarationSyntax3 = constructorDeclarationSyntax3.WithInitializer(
                    SyntaxFactory.ConstructorInitializer(
                        SyntaxKind.BaseConstructorInitializer,
                        SyntaxFactory.ParseArgumentList("()")));
            }

            return memberAccumulator.Add(constructorDeclarationSyntax3);
        }

        /// <summary>
        /// Builds the constructor that takes the parameters from GetOnlineConstructorParameters.
        /// Its body is the plain-to-shadow list at call time, including every statement inserted at
        /// index 0.
        /// </summary>
        private SyntaxList<MemberDeclarationSyntax> AddOnlineConstructor(VComplexType vtype, SyntaxList<MemberDeclarationSyntax> memberAccumulator)
        {
            ConstructorDeclarationSyntax constructorDeclarationSyntax =
                SyntaxFactory.ConstructorDeclaration(vtype.TypeName)
                    .WithBody(SyntaxFactory.Block(GetPlainShadowingStatementsList()));

            ConstructorDeclarationSyntax constructorDeclarationSyntax2 = constructorDeclarationSyntax
                .WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(GetAccessModifier(vtype, null))))
                .WithParameterList(SyntaxHelpers.GetOnlineConstructorParameters());

            ConstructorDeclarationSyntax constructorDeclarationSyntax3 = constructorDeclarationSyntax2;
            // A block not extended by a known type calls base(instance), so the parameter list
            // must declare instance. An extended one has no initializer and falls back to the
            // implicit base() call.
            if (!AstConstructible.IsExtendedByKnownType)
            {
                constructorDeclarationSyntax3 = constructorDeclarationSyntax3.WithInitializer(
                    SyntaxFactory.ConstructorInitializer(
                        SyntaxKind.BaseConstructorInitializer,
                        SyntaxFactory.ParseArgumentList("(instance)")));
            }

            return memberAccumulator.Add(constructorDeclarationSyntax3);
        }

        /// <summary>
        /// Plain output goes to CodeAsPlainExchangeDeclarations and Online output to
        /// CreateWithConnectorDeclarations. Any other value builds nothing, and DeclarationSyntax
        /// keeps its previous value.
        /// </summary>
        public void CreateDeclarations(VComplexType vtype, CoderShellConstructible coderShell)
        {
            switch (vtype.CompilerOutputType)
            {
                case CompilerOutputTypeEnum.Plain:
                    {
                        CodeAsPlainExchangeDeclarations(vtype);
                        break;
                    }

                case CompilerOutputTypeEnum.Online:
                    {
                        CreateWithConnectorDeclarations(vtype);
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads and writes the base's OnlinerTypeDeclarationSyntax. The private setter means only
        /// this class assigns it.
        /// </summary>
        public TypeDeclarationSyntax DeclarationSyntax
        {
            get { return OnlinerTypeDeclarationSyntax; }
            private set { OnlinerTypeDeclarationSyntax = value; }
        }

        /// <summary>
        /// Stays null until internal code assigns it.
        /// </summary>
        public TypeDeclarationSyntax PlainExchangeMethodsDeclarationSyntax { get; internal set; } = null;

        /// <summary>
        /// Declares a public partial class named after the type. Its base list is BaseTypes first,
        /// then ITwinController, then entries formed from the project name plus
        /// ConnectorBuilder.TwinObjectSuffix.
        /// </summary>
        public void CreateWithConnectorDeclarations(VComplexType vtype)
        {
            BaseTypeSyntax[] onlinerDeclSyntaxItems = new BaseTypeSyntax[3];
            onlinerDeclSyntaxItems[0] = SyntaxFactory.SimpleBaseType(
                SyntaxFactory.ParseTypeName(typeof(ITwinController).FullName));
            onlinerDeclSyntaxItems[1] = SyntaxFactory.SimpleBaseType(
                SyntaxFactory.ParseTypeName("" + vtype.VProject.ProjectName + ConnectorBuilder.TwinObjectSuffix));
            onlinerDeclSyntaxItems[2] = SyntaxFactory.SimpleBaseType(
                SyntaxFactory.ParseTypeName("" + vtype.VProject.ProjectName + ConnectorBuilder.TwinObjectSuffix));

            // Being partial, this declaration compiles together with any other partial declaration
            // of the same class in the output.
            ClassDeclarationSyntax item =
                SyntaxFactory.ClassDeclaration(
                        SyntaxFactory.Identifier(
                            vtype.TypeName))
                    .WithModifiers(
                        SyntaxFactory.TokenList(
                            SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                            SyntaxFactory.Token(SyntaxKind.PartialKeyword)))
                    .WithBaseList(
                        SyntaxFactory.BaseList(
                            default(SeparatedSyntaxList<BaseTypeSyntax>))
                        .AddTypes(BaseTypes.ToArray())
                        .AddTypes(onlinerDeclSyntaxItems));

            // Starts from an empty list and adds everything WithConnectorMembers returns for this
            // type. The class attributes come from Attributes.
            SyntaxList<MemberDeclarationSyntax> members = default(SyntaxList<MemberDeclarationSyntax>);

            DeclarationSyntax = item
                .WithMembers(members.AddRange(WithConnectorMembers(vtype)))
                .AddAttributeLists(Attributes.ToArray());
        }

        /// <summary>
        /// Built from AstConstructible.Namespace followed by TypeName.
        /// </summary>
        public string QualifiedTypeName
        {
            get { return string.Concat(AstConstructible.Namespace, "", TypeName); }
        }

        /// <summary>
        /// The AST block's Name, which is also the identifier used for the class and its
        /// constructors.
        /// </summary>
        public string TypeName
        {
            get { return AstConstructible.Name; }
        }
        #endregion
    }
}
