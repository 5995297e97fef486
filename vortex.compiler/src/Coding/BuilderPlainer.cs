/*
 * Generates, with Roslyn syntax factories, the members of a plainer C# type for one constructible
 * AST block. CodeMember is called for each variable declaration. It adds fields and properties to
 * the base class's member list, appends constructor statements to _constructStatements, collects
 * copy statements in _copyToCyclicStatements, and passes the variable to every registered copy
 * method. CodeCrossObjects then wraps the collected statements into a public CreatePlainerType
 * method and adds it to the shell's onliner builder, so it must run after all members are coded.
 * CodeConstructible and CodeMethod emit nothing.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    public partial class BuilderPlainer : BuilderCSharpBase, IBuilderCSharpCoder, IBuilderCoder
    {
        /// <summary>
        /// These names are used as method names inside the generated source text, so changing one
        /// changes the emitted code and every caller of it.
        /// </summary>
        public static readonly string CopyPlainToCyclicMethodName = "CopyToCyclic";

        public static readonly string CopyPlainToShadowMethodName = "CopyToShadow";

        public static readonly string CopyShadowToPlainMethodName = "CopyToPlain";

        /// <summary>
        /// Cyclic-to-plain and shadow-to-plain share the generated name CopyToPlain.
        /// </summary>
        public static readonly string CopyCyclicToPlainMethodName = "CopyToPlain";

        /// <summary>
        /// BuildCopyPlainToCyclicNonArray emits calls to this method on composed members, and
        /// BuildCopyPlainMethods(VComplexType, ...) declares it.
        /// </summary>
        public static readonly string CreatePlainerTypeMethodName = "CreatePlainerType";

        /// <summary>
        /// This is the list behind this class's own ConstructMembers pair, while the Build methods
        /// below write to the base class's list through base.ConstructMembers.
        /// </summary>
        private SyntaxList<MemberDeclarationSyntax> _constructMembers;

        /// <summary>
        /// SyntaxList is immutable, so ConstructStatement replaces this value on every add instead
        /// of mutating it.
        /// </summary>
        private SyntaxList<StatementSyntax> _constructStatements;

        /// <summary>
        /// Statements gathered per member that later become the body of CreatePlainerType, in the
        /// order the members were coded.
        /// </summary>
        private readonly List<StatementSyntax> _copyToCyclicStatements = new List<StatementSyntax>();

        private readonly List<StatementSyntax> _copyToShadowStatements = new List<StatementSyntax>();

        /// <summary>
        /// Each entry receives every member through AddPlainerCopyToStatement and later the whole
        /// type through CodePlainerCopyTo and CodePlainerCopyToInterface.
        /// </summary>
        private readonly List<IBuilderPlainerCopyMethod> _copyMethods = new List<IBuilderPlainerCopyMethod>();

        public BuilderPlainer(AstConstructibleBlockNode astConstructible) : base(astConstructible)
        {
        }

        internal SyntaxList<MemberDeclarationSyntax> ConstructMembers()
        {
            return _constructMembers;
        }

        internal void ConstructMembers(SyntaxList<MemberDeclarationSyntax> members)
        {
            _constructMembers = members;
        }


        /// <summary>
        /// Emits an assignment of the array size to the IVmp member named like the variable, and
        /// for composed element types also emits a statement that allocates a plainer array of the
        /// same length.
        /// </summary>
        private void BuildCopyPlainToCyclicArray(AstArray var)
        {
            List<StatementSyntax> arrayCodeStatements = _copyToCyclicStatements;
            arrayCodeStatements.Add(
                SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.ParseExpression("Vortex.Connector.ValueTypes.IVmp." + var.Var.Identifier + " = " +
                                                  var.VariableSize())));

            if (var.Var.VarType.IsComposed)
            {
                _copyToCyclicStatements.Add(
                    SyntaxFactory.ExpressionStatement(
                        SyntaxFactory.ParseExpression("new " + var.Var.VarType.PlainerTypeName + "[" +
                                                      var.Var.Identifier + ".Length]")));
            }
        }

        /// <summary>
        /// Only composed members get a statement. For identifier "Motor" it emits
        /// "this.Motor.CopyToPlain(p.Motor.CreatePlainerType());", and built-in members add
        /// nothing.
        /// </summary>
        private void BuildCopyPlainToCyclicNonArray(AstVarDeclaration astVar, List<StatementSyntax> arrayCodeStatements)
        {
            if (astVar.VarType.IsComposed)
            {
                arrayCodeStatements.Add(
                    SyntaxFactory.ParseStatement(
                        "this." + astVar.Identifier + ".CopyToPlain(p." + astVar.Identifier + "." +
                        CreatePlainerTypeMethodName + "());"));
            }
        }

        /// <summary>
        /// Forwards the member to each copy method generator, which builds its own statements.
        /// </summary>
        private void BuildCopyPlainMethods(AstVarDeclaration astVar, List<StatementSyntax> arrayCodeStatements)
        {
            foreach (IBuilderPlainerCopyMethod copyMethod in _copyMethods)
            {
                copyMethod.AddPlainerCopyToStatement(astVar);
            }
        }

        private void BuildCopyPlainMethods(AstArray astVar, List<StatementSyntax> arrayCodeStatements)
        {
            foreach (IBuilderPlainerCopyMethod copyMethod in _copyMethods)
            {
                copyMethod.AddPlainerCopyToStatement(astVar);
            }
        }


        /// <summary>
        /// Adds a private backing field typed with the plainer type, then the property for it.
        /// </summary>
        private void BuildProperties(AstVarDeclaration varDeclaration)
        {
            SyntaxList<MemberDeclarationSyntax> members;
            members = base.ConstructMembers();
            base.ConstructMembers(members.Add(
                SyntaxHelpers.GetPrivateField(SyntaxHelpers.MakePrivateIdentifier(varDeclaration.Identifier),
                    varDeclaration.VarType.PlainerTypeName)));
            // Re-read the list because Add returned a new SyntaxList. Reusing the old local would
            // drop the field stored just above.
            members = base.ConstructMembers();
            base.ConstructMembers(members.Add(MakeVariableProperty(varDeclaration)));
        }

        /// <summary>
        /// Arrays get only an auto-property, with no separate backing field.
        /// </summary>
        private void BuildProperties(AstArray node)
        {
            SyntaxList<MemberDeclarationSyntax> members;
            members = base.ConstructMembers();
            base.ConstructMembers(members.Add(MakeVariableArrayProperty(node)));
        }

        /// <summary>
        /// Builds "public &lt;plainer&gt; CreatePlainerType(&lt;TypeName&gt; p)" from the collected
        /// statements and places it on the onliner builder, not on this plainer.
        /// </summary>
        private void BuildCopyPlainMethods(VComplexType vtype, CoderShellConstructible coderShell,
            List<StatementSyntax> arrayCodeStatements)
        {
            var plainerTypeName = vtype.GetConstructibleDefinition().GetPlainer().TypeName;
            var complexType = vtype.AstNode;

            List<StatementSyntax> statements = new List<StatementSyntax>();

            // The base call comes first, so inherited members fill p before this type's own
            // statements run.
            if (AstConstructible.IsExtendedByKnownType)
            {
                statements.Add(
                    SyntaxFactory.ParseStatement("base." + CreatePlainerTypeMethodName + "(p);"));
            }


            statements.AddRange(arrayCodeStatements);
            


            // The method ends by returning p, which lets callers chain the result straight into
            // CopyToPlain.
            statements.Add(
                SyntaxFactoryAppendix.ReturnStatement("p")
            );

            // A null plainer name becomes an empty string before it is parsed as the return type.
            if (plainerTypeName == null)
            {
                plainerTypeName = "";
            }

            // The return type is the plainer name of vtype, and the parameter type is this
            // builder's TypeName. For Name "Drive" the parameter list is "(PlainerDrive p)".
            MethodDeclarationSyntax methodDeclaration =
                SyntaxFactory.MethodDeclaration(
                        SyntaxFactory.ParseTypeName(plainerTypeName),
                        CreatePlainerTypeMethodName)
                    .WithParameterList(
                        SyntaxFactory.ParseParameterList("(" + TypeName + " p)"))
                    .WithBody(
                        SyntaxFactory.Block(
                            statements))
                    .WithModifiers(
                        SyntaxFactory.TokenList(
                            SyntaxFactory.Token(SyntaxKind
                                .PublicKeyword)));

            // Reads the onliner's current members, appends the method, and stores the new list
            // back, because SyntaxList.Add does not modify the original.
            BuilderOnliner builderOnliner = coderShell.GetOnliner();
            SyntaxList<MemberDeclarationSyntax> onlinerMembers =
                coderShell.GetOnliner().ConstructMembers();
            builderOnliner.ConstructMembers(
                onlinerMembers.Add(methodDeclaration)
            );
        }

        /// <summary>
        /// For every copy method generator, the class-level copy method is generated together with
        /// its interface counterpart.
        /// </summary>
        private void BuildCopyPlainMethods(VComplexType vtype)
        {
            foreach (IBuilderPlainerCopyMethod copyMethod in _copyMethods)
            {
                copyMethod.CodePlainerCopyTo(vtype);
                copyMethod.CodePlainerCopyToInterface(vtype);
            }
        }

        /// <summary>
        /// Emits "get; set;" accessors typed with the array's plainer type name, and
        /// MakeAccessModifierToken picks the access modifier.
        /// </summary>
        private PropertyDeclarationSyntax MakeVariableArrayProperty(AstArray var)
        {
            PropertyDeclarationSyntax p = SyntaxFactory.PropertyDeclaration(SyntaxFactory.ParseTypeName(var.PlainerTypeName),
                    SyntaxFactory.Identifier(var.Var.Identifier))
                .AddModifiers(SyntaxFactory.Token(MakeAccessModifierToken(var)));
            return p
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration)
                        .WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration)
                        .WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken))
                );
        }

        public void CodeConstructible(AstConstructibleBlockNode block)
        {
        }

        /// <summary>
        /// Depends on _copyToCyclicStatements being complete, so it must follow every CodeMember
        /// call for this block.
        /// </summary>
        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
            BuildCopyPlainMethods(vtype, coderShell, _copyToCyclicStatements);
        }


        /// <summary>
        /// Only composed members need a parameterless construction in the constructor, since
        /// built-in members get none here.
        /// </summary>
        private void BuildConstructor(AstVarDeclaration variable)
        {
            if (variable.VarType.IsComposed)
            {
                ConstructStatement(
                    SyntaxHelpers.CreateParameterlessConstruct(variable,
                        variable.VarType.PlainerTypeName)
                );
            }
        }

        /// <summary>
        /// First assigns VariableSize() to the identifier. For composed element types it then adds
        /// a statement that allocates a plainer array of that length.
        /// </summary>
        private void BuildConstructor(AstArray astArray)
        {
            ExpressionStatementSyntax ess =
                SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.ParseExpression(astArray.Var.Identifier + " = " + astArray.VariableSize()));
            ConstructStatement(ess);

            if (astArray.Var.VarType.IsComposed)
            {
                ConstructStatement(SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.ParseExpression("new " + astArray.Var.VarType.PlainerTypeName + "[" +
                                                  astArray.Var.Identifier + ".Length]")));
            }
        }


        private SyntaxList<StatementSyntax> ConstructStatements()
        {
            return _constructStatements;
        }

        private void ConstructStatements(SyntaxList<StatementSyntax> statements)
        {
            _constructStatements = statements;
        }

        /// <summary>
        /// Appends to the immutable list by storing the result of Add, and the order of calls is
        /// kept as statement order.
        /// </summary>
        private void ConstructStatement(StatementSyntax statement)
        {
            SyntaxList<StatementSyntax> tmpStatements = ConstructStatements();
            ConstructStatements(tmpStatements.Add(statement));
        }

        /// <summary>
        /// Asks TypeHelper for a built-in value for the member and emits nothing when it returns
        /// null.
        /// </summary>
        private void BuildField(AstVarDeclaration varDeclaration)
        {
            object variableValue = TypeHelper.GetBuiltInByVariableType(varDeclaration);

            if (variableValue != null)
            {
                // Produces "private readonly <plainer type> <PlainerPrefix><identifier> =
                // <value>;", where the value's ToString text is parsed as the initializer
                // expression.
                base.ConstructMembers(base.ConstructMembers().Add(
                    SyntaxFactory.FieldDeclaration(
                            SyntaxFactory.VariableDeclaration(
                                    SyntaxFactory.ParseTypeName(varDeclaration.VarType.PlainerTypeName))
                                .WithVariables(
                                    SyntaxFactory.SingletonSeparatedList<VariableDeclaratorSyntax>(
                                        SyntaxFactory.VariableDeclarator(
                                                SyntaxFactory.Identifier(SyntaxFactoryAppendix.PlainerPrefix +
                                                                         varDeclaration.Identifier))
                                            .WithInitializer(variableValue != null
                                                ? SyntaxFactory.EqualsValueClause(
                                                    SyntaxFactory.ParseExpression(variableValue.ToString()))
                                                : null)
                                    )
                                )
                        )
                        .WithModifiers(
                            SyntaxFactory.TokenList(
                                SyntaxFactory.Token(SyntaxKind.PrivateKeyword),
                                SyntaxFactory.Token(SyntaxKind.ReadOnlyKeyword)
                            )
                        )
                ));
            }
        }

        /// <summary>
        /// Constant built-in members also get a readonly field. Every member then gets its
        /// property, any constructor statement, its cyclic copy statement, and is passed to the
        /// copy methods, in that order.
        /// </summary>
        public void CodeMember(AstVarDeclaration var, CoderShellConstructible coderShell, CodeContext context)
        {
            //if it is a constant we emit a constant value

            if (context.IsConstant)
            {
                if (var.VarType.IsBuiltIn)
                {
                    BuildField(var);
                }
            }

            BuildProperties(var);

            BuildConstructor(var);
            BuildCopyPlainToCyclicNonArray(var, _copyToCyclicStatements);
            BuildCopyPlainMethods(var, _copyToShadowStatements);
        }


        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
        }

        /// <summary>
        /// Name "Drive" gives "PlainerDrive". With Namespace "Plc", QualifiedTypeName is
        /// "Plc.PlainerDrive", the names members of this type are typed with.
        /// </summary>
        public string TypeName => "Plainer" + AstConstructible.Name;

        public string QualifiedTypeName => AstConstructible.Namespace + "." + TypeName;

        /// <summary>
        /// Reads and writes the base class's PlainTypeDeclarationSyntax, and only this class can
        /// set it.
        /// </summary>
        public TypeDeclarationSyntax DeclarationSyntax
        {
            get => PlainTypeDeclarationSyntax;
            private set => PlainTypeDeclarationSyntax = value;
        }
    }
}
