/*
 * Generates Roslyn syntax for a class from a constructible block's variable declarations. Each
 * variable passed to CodeMember is handled by two independent checks. A built-in variable adds a
 * map-registration statement and an assign method. A composed variable adds an auto-property plus
 * two statements. Statements collect in Instances and member declarations in MediatorMembers.
 * CodeShellTwincat then combines both with a Shell property, a static Instance property, a
 * constructor and an AddMediatorSvcs method, and stores the class in DeclarationSyntax. It reads
 * Instances at that moment, so it must run after every member is coded.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using SF = Microsoft.CodeAnalysis.CSharp.SyntaxFactory;
using SK = Microsoft.CodeAnalysis.CSharp.SyntaxKind;
using Vortex.Compiler.Parser.Ast;
using vortex.compiler.Parser.Ast;
using vortex.compiler.Compiler;

namespace vortex.compiler.Coding
{
    public partial class BuilderSignalHubs : BuilderCSharpBase, IBuilderCSharpCoder
    {
        private SyntaxList<StatementSyntax> _mediatorMemberInstances;
        private ClassDeclarationSyntax _classDeclaration;
        private readonly List<AstVarDeclaration> _mediatorVars = new List<AstVarDeclaration>();

        /// <summary>
        /// Namespace-qualified name of the block, e.g. namespace N and name Motor give "N.Motor".
        /// </summary>
        public string TypeName => $"{AstConstructible.Namespace}.{AstConstructible.Name}";
        // C'tor
        public BuilderSignalHubs(AstConstructibleBlockNode astConstructible)
            : base(astConstructible) { }


        /// <summary>
        /// Statements that become the body of the generated AddMediatorSvcs method; the default
        /// SyntaxList is empty, so the first Add works without initialisation.
        /// </summary>
        private SyntaxList<StatementSyntax> Instances
        {
            get => _mediatorMemberInstances;
            set => _mediatorMemberInstances = value;
        }

        private void AddInstance(StatementSyntax node)
        {
            // SyntaxList is immutable: Add returns a new list, which must be written back or the
            // statement is lost.
            var ss = Instances; ss = ss.Add(node);
            Instances = ss;
        }

        private void CodeMember(AstVarDeclaration var)
        {

            // Both calls run for every variable; each applies only when its own type check passes.
            CodecVariable(var);
            CodecVariableProperty(var);

        }
        private void CodecVariableProperty(AstVarDeclaration var)
        {
            // For a variable InputRGB whose complex type is EditorInputRGB_Struct in namespace N,
            // this yields "public N.EditorInputRGB_Struct InputRGB { get; set; }",
            // "N.EditorInputRGB_Struct InputRGB;" and "this.InputRGB =
            // this.CreateComplexType<N.EditorInputRGB_Struct>();".
            if (var.VarType.IsComposed)
            {

                //namespace.EditorInputRGB_Struct InputRGB { get; set; }
                var st = $"{AstConstructible.Namespace}." +
                         $"{var.GetComplexType().TypeName}";

                var propStructType = string.IsNullOrEmpty(st) ? "" : st;
                var prop = SF.PropertyDeclaration(
                                SF.ParseTypeName(propStructType), SF.Identifier(var.Identifier))
                            .AddModifiers(SF.Token(SK.PublicKeyword))
                            .AddAccessorListAccessors(
                                   SF.AccessorDeclaration(SK.GetAccessorDeclaration)
                                     .WithSemicolonToken(SF.Token(SK.SemicolonToken)),
                                   SF.AccessorDeclaration(SK.SetAccessorDeclaration)
                                     .WithSemicolonToken(SF.Token(SK.SemicolonToken)));

                MediatorMembers = MediatorMembers.Add(prop);

                AddInstance(SF.ParseStatement($"{st} {var.Identifier};"));

                // The this. qualifier makes the assignment target the property rather than the
                // local of the same name declared just before it.
                AddInstance(SF.ParseStatement(
                                $"this.{var.Identifier} = this.CreateComplexType<{st}>();"));

                _mediatorVars.Add(var);
            }
        }
        private void CodecVariable(AstVarDeclaration var)
        {
            // For a variable Speed this emits `_mediatorMap.Add("Speed" , Mediator_Get_Speed);`
            // into Instances and a member `public void XPlat_AssignSystem_Speed() { Speed =
            // _system_Speed; }`.
            if (var.VarType.IsBuiltIn)
            {
                AddInstance(SF.ParseStatement(
                              $" _mediatorMap.Add(\"{var.Identifier}\" , Mediator_Get_{var.Identifier});"));

                var bmethod = SF.MethodDeclaration(
                                     SF.ParseTypeName($"void"),
                                     SF.Identifier(
                                         $"XPlat_AssignSystem_{var.Identifier}"))
                                         .AddModifiers(SF.Token(SK.PublicKeyword))
                                         .WithBody(SF.Block(
                                               SF.ParseStatement(
                                                   $"{var.Identifier} = _system_{var.Identifier};" )  ))
                                         .WithParameterList(SF.ParseParameterList("()"));


                MediatorMembers = MediatorMembers.Add(bmethod);
            }
        }

        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
            
        }
        
        /// <summary>
        /// Built once and cached; later reads return the same node, and the With* calls in
        /// CodeShellTwincat return new nodes, leaving the cached one unchanged.
        /// </summary>
        public ClassDeclarationSyntax ClassDeclaration
        {
            get
            {
                if (_classDeclaration == null)
                {
                    _classDeclaration = BuildOutClassDeclarationSyntax();
                }
                return _classDeclaration;
            }
        }

        private void CodeShellTwincat(CoderShellConstructible coderShell)
        {
            // The shell name is qualified with the block's namespace, while the Shell property and
            // the AddMediatorSvcs parameter below use the unqualified VType.TypeName.
            var shellTypeName = $"{AstConstructible.Namespace}.{coderShell.VType.TypeName}";

            var constructor = SF.ConstructorDeclaration(shellTypeName ?? "")
                                .WithBody(SF.Block(ConstructorStatements()))
                                .WithModifiers(SF.TokenList(SF.Token(SK.PublicKeyword)));

            // The body is a snapshot of Instances taken now; statements added after this call do
            // not appear in the method.
            var addMediatorSvcMeth = SF.MethodDeclaration(
                                              SF.ParseTypeName("void"),
                                              "AddMediatorSvcs")
                                           .WithBody(SF.Block(Instances))
                                           .WithModifiers(SF.TokenList(SF.Token(SK.PublicKeyword)))
                                           .WithParameterList(
                                                SF.ParseParameterList($"({coderShell.VType.TypeName} shell)"));

            // Members are emitted in this order: collected mediator members, Shell, Instance, the
            // constructor, then AddMediatorSvcs.
            var exportedMembers = new SyntaxList<MemberDeclarationSyntax>();
            exportedMembers = exportedMembers.AddRange(MediatorMembers);
            exportedMembers = exportedMembers.Add(
                                SF.PropertyDeclaration(
                                    SF.ParseTypeName(coderShell.VType.TypeName), "Shell")
                                  .WithSemicolonToken(SF.ParseToken(";")));
            exportedMembers = exportedMembers.Add(InstanceProperty(shellTypeName));
            exportedMembers = exportedMembers.Add(constructor);
            exportedMembers = exportedMembers.Add(addMediatorSvcMeth);

            // Build Declaration
            DeclarationSyntax =
                ClassDeclaration
                    .WithIdentifier(SF.Identifier(shellTypeName ?? ""))
                    .WithMembers(exportedMembers);
        }

        /// <summary>
        /// Public static getter with a private setter, so only code inside the generated class can
        /// assign Instance.
        /// </summary>
        private static PropertyDeclarationSyntax InstanceProperty(string typeName)
        {
            return SF.PropertyDeclaration(SF.ParseTypeName(typeName ?? ""), "Instance")
                     .WithModifiers(SF.TokenList(
                            SF.Token(SK.PublicKeyword),
                            SF.Token(SK.StaticKeyword)))
                     .AddAccessorListAccessors(
                            SF.AccessorDeclaration(SK.GetAccessorDeclaration)
                              .WithSemicolonToken(SF.Token(SK.SemicolonToken)),
                            SF.AccessorDeclaration(SK.SetAccessorDeclaration)
                              .WithSemicolonToken(SF.Token(SK.SemicolonToken))
                              .WithModifiers(SF.TokenList(SF.Token(SK.PrivateKeyword))));
        }

        /// <summary>
        /// Interface overload; the shell and context are not used, only the variable reaches the
        /// private CodeMember.
        /// </summary>
        public void CodeMember(AstVarDeclaration var, CoderShellConstructible coderShell, CodeContext context) => CodeMember(var);

        public void CodeMember(AstArray array, CoderShellConstructible coderShell, CodeContext context)
        {
            
        }

        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
        }
        public  void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            
        }
        #region Classes   



        /// <summary>
        /// Reads and writes go through SignalRTypeDeclarationSyntax; the private setter means only
        /// this class assigns it.
        /// </summary>
        public TypeDeclarationSyntax DeclarationSyntax
        {
            get => SignalRTypeDeclarationSyntax;
            private set => SignalRTypeDeclarationSyntax = value;
        }
        #endregion
    }
}
