/*
 * Wraps one source type of a project and turns its method, property and declaration text into
 * parsed AST nodes, then builds its compiled type declaration. ParseAndCompile is the entry point:
 * it calls Convert, which parses each method body, then documentation-bearing methods and
 * properties, then the declarations block into AstNode. A private compiled flag makes repeated
 * calls return early until PreCompileClear recomputes it. Parse errors in method bodies or
 * declarations mark the project unhealthy and the type NotKnowable, which also makes later Convert
 * and ParseAndCompile calls return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Irony.Parsing;
using Vortex.Adapter.Project;
using Vortex.Compiler.Parser;
using Vortex.Connector;
using vortex.compiler.Coding;
using vortex.compiler.Config;
using vortex.compiler.Messaging.CompilerMessaging;
using vortex.compiler.Parser.Ast;
using vortex.compiler.ST_DeclarationParser;
using vortex.compiler.SourceProvider;
using vortex.compiler.Compiler.VSolution;

namespace vortex.compiler.Compiler {
    public partial class VComplexType : IVTypeInfo {
        /// <summary>
        /// Set only through PostCompileAndFlag; read by IsCompiled to skip conversion and
        /// compilation.
        /// </summary>
        private bool compiled;

        private VComplexType() { }

        /// <summary>
        /// Has no Source or VProject, so it is marked NotKnowable to make Convert and
        /// ParseAndCompile return before touching either. With name "Foo" and namespace "Lib",
        /// TypeName becomes "Lib.Foo" and, with DefaultNamespace null, FullName becomes ".Lib.Foo".
        /// </summary>
        public static VComplexType CreateUnknownType(string name, string @namespace) {
            return new VComplexType() {
                Knowable = KnowableEnum.NotKnowable,
                TypeName = @namespace + "." + name
            };
        }


        public VComplexType(SType source, VProject project) {
            Source = source;
            TypeName = source.Name;
            VProject = project;
        }

        public IEnumerable<AstMethodDeclaration> AstMethods { get; private set; } = new List<AstMethodDeclaration>();

        /// <summary>
        /// Methods with null or empty source are skipped. The parser label is FullName, a colon and
        /// the method name, for example "Ns.Motor:Start".
        /// </summary>
        private void ConvertAndCollectMethods() {
            var declarationParser = new DeclarationParser();
            var methods = new List<AstMethodDeclaration>();
            foreach (var method in Source.Methods.Where(m => !string.IsNullOrEmpty(m.MethodSource))) {
                ParseTree tree;
                tree = declarationParser.Parse(method.MethodSource, FullName + ":" + method.Name, this);
                tree.Tag = this;
                // On the first method with errors the loop stops: AstMethods keeps its previous
                // value, and the documentation and property steps do not run.
                if (tree.HasErrors()) {
                    Messenger.AddMessage(tree.ParserMessages, VProject.ProjectName, TypeName + ":" + method.Name);
                    // Marking the type NotKnowable makes later Convert and ParseAndCompile calls
                    // return early for this type.
                    VProject.ProjectHealth = UnitHealth.Unhealthy;
                    Knowable = KnowableEnum.NotKnowable;
                    var builder = new StringBuilder();
                    foreach (var message in tree.ParserMessages) {
                        builder.AppendLine(message.Location.ToString() + "Method:" + message.Message);
                        Reporter.Instance.Error(message.Message + ":" + method.Name, VProject?.ProjectName,
                            TypeName, message.Location.Line, message.Location.Column);
                    }
                    return;
                }
                methods.Add(TreeNodeHelpers.GetMethodNode(tree));
            }
            AstMethods = methods;
            // Method sources are parsed a second time here to collect documentation comments.
            ConvertAndGetAstMethodDocumentation();
            //Parse properties
            ConvertAndGetPropertyDeclarations();
        }

        /// <summary>
        /// Unlike ConvertAndCollectMethods, this pass does not filter out empty method sources;
        /// exceptions from parsing are caught and that method is skipped. Errors are reported as
        /// warnings and do not change project health or Knowable.
        /// </summary>
        private void ConvertAndGetAstMethodDocumentation() {
            var methods = new List<AstMethodDeclaration>();
            foreach (var method in Source.Methods) {
                try {
                    var tree = new DeclarationParser().Parse(method.MethodSource, FullName + ":" + method.Name, this);
                    tree.Tag = this;
                    if (tree.HasErrors()) {
                        Messenger.AddMessage(tree.ParserMessages, VProject.ProjectName, TypeName + ":" + method.Name);
                        var builder = new StringBuilder();
                        foreach (var message in tree.ParserMessages) {
                            builder.AppendLine(message.Location.ToString() + "Method" + message.Message);
                            Reporter.Instance.Warning("Documentation Failure:" + method.Name + "(" + message.Message + ")",
                                VProject.ProjectName, TypeName, message.Location.Line, message.Location.Column);
                        }
                        // Leaves AstMethodsDocumentation unassigned, so it keeps its earlier list.
                        return;
                    }
                    var node = TreeNodeHelpers.GetMethodNode(tree);

                    // Only methods that carry a documentation comment are kept.
                    if (node.DocumentationComment != null) methods.Add(node);
                } catch (Exception) {
                    continue;
                }
            }
            AstMethodsDocumentation = methods;
        }

        /// <summary>
        /// Follows the same pattern as the method documentation pass: swallowed exceptions skip one
        /// property, and a property with errors ends the pass without assigning the list.
        /// </summary>
        private void ConvertAndGetPropertyDeclarations() {
            // With no properties, AstPropertiesDocumentation keeps its earlier value, initially an
            // empty list.
            if (Source.Properties == null) {
                return;
            }
            var properties = new List<AstPropertyDeclaration>();
            foreach (var property in Source.Properties) {
                try {

                    var tree = new DeclarationParser().Parse(property.PropertySource, FullName + ":" + property.Name, this);
                    tree.Tag = this;
                    if (tree.HasErrors()) {
                        Messenger.AddMessage(tree.ParserMessages, VProject.ProjectName, TypeName + ":" + property.Name);
                        var builder = new StringBuilder();
                        foreach (var message in tree.ParserMessages) {
                            builder.AppendLine(message.Location.ToString() + "Property" + message.Message);
                            Reporter.Instance.Warning("Documentation Failure:" + property.Name + "(" + message.Message + ")",
                                VProject.ProjectName, TypeName, message.Location.Line, message.Location.Column);
                        }
                        return;
                    }
                    var node = TreeNodeHelpers.GetPropertyNode(tree);

                    if (node.DocumentationComment != null) properties.Add(node);
                } catch (Exception) {
                    continue;
                }
            }
            AstPropertiesDocumentation = properties;
        }

        public IEnumerable<AstMethodDeclaration> AstMethodsDocumentation { get; set; } =
            new List<AstMethodDeclaration>();

        public IEnumerable<AstPropertyDeclaration> AstPropertiesDocumentation { get; set; } =
            new List<AstPropertyDeclaration>();

        /// <summary>
        /// Parses the whole declarations block under the label FullName plus ":Declarations".
        /// Errors are reported as errors and, as with methods, mark the project unhealthy and the
        /// type NotKnowable.
        /// </summary>
        private void CollectDeclarations() {
            var declarationParser = new DeclarationParser();
            var tree = declarationParser.Parse(Source.Declarations, FullName + ":Declarations", this);
            if (tree.HasErrors()) {
                Messenger.AddMessage(tree.ParserMessages, VProject.ProjectName, TypeName);
                VProject.ProjectHealth = UnitHealth.Unhealthy;
                Knowable = KnowableEnum.NotKnowable;
                var builder = new StringBuilder();
                foreach (var message in tree.ParserMessages) {
                    builder.AppendLine(message.Location.ToString() + "Declarations" + message.Message);
                    // A null parser message is reported as an empty string.
                    Reporter.Instance.Error(message.Message ?? "", VProject?.ProjectName, TypeName,
                        message.Location.Line, message.Location.Column);
                }
                return;
            }
            try {
                // The "as" cast leaves AstNode null when the block node is not an AstBlockNode; on
                // an exception AstNode keeps its previous value.
                AstNode = TreeNodeHelpers.GetBlockNode(tree) as AstBlockNode;
            } catch (Exception ex) {
                Messenger.AddMessage("DECLARATION TO AST FAILURE", VProject.ProjectName, TypeName, ex);
            }
        }

        /// <summary>
        /// Methods are converted before declarations. A method parse error ends only
        /// ConvertAndCollectMethods, so the declarations block is still parsed.
        /// </summary>
        internal void Convert() {
            // If the type is already compiled dont convert any of the source.
            if(IsCompiled()) { return; }
            if (Knowable == KnowableEnum.NotKnowable) { return; }
            ConvertAndCollectMethods();
            /* Collect the declarations of the type */
            CollectDeclarations();
        }

        public void ParseAndCompile() {
            // If the type is already compiled dont convert any of the source.
            if (IsCompiled()) { return; }
            if (Knowable == KnowableEnum.NotKnowable) { return; }

            Convert();

            // An ineligible AST marks the type NotKnowable, yet the code block and type
            // declaration steps below still run.
            if (AstNode != null && !AstNode.IsEligibleForCompilation) { Knowable = KnowableEnum.NotKnowable; }

            if (AstNode != null) {
                // Ensure that the AST has a declaration ready to be filled with compiled elements.
                AstNode.CodeBlock(VProject);

                // CreateTypeDeclaration is called on TypeDeclarationTrees, so ClearTypeDeclaration
                // runs first whenever it is null.
                if (AstNode.TypeDeclarationTrees == null) {
                   AstNode.ClearTypeDeclaration();
                }
                AstNode.TypeDeclarationTrees.CreateTypeDeclaration(this);
            }
            // The flag is set even when AstNode is null, so later calls skip this type until
            // PreCompileClear resets it.
            PostCompileAndFlag(true);
        }

        internal CoderShellConstructible GetConstructibleDefinition() {
            return AstNode?.GetConcreteTypeDefinition()
                as CoderShellConstructible;
        }

        internal CoderShellEnum GetEnumDefinition() {
            return AstNode?.GetConcreteTypeDefinition() as CoderShellEnum;
        }

        /// <summary>
        /// A null AstNode, or a concrete definition that is not a CoderShellEnum, counts as Class.
        /// </summary>
        public TypeComplexityEnum TypeComplexity => GetEnumDefinition() != null
            ? TypeComplexityEnum.Enum : TypeComplexityEnum.Class;

        public AstBlockNode AstNode { get; private set; }

        /// <summary>
        /// The flag is true only when SourceState is at or past Declara in the enum order;
        /// otherwise it is false and the next ParseAndCompile reconverts the source.
        /// </summary>
        public void PreCompileClear() {
            PostCompileAndFlag(SourceState >= SourceStateEnum.Declara);
            if (AstNode == null) return;
            AstNode.ClearTypeDeclaration();
        }

        internal bool IsCompiled() => compiled;

        private void PostCompileAndFlag(bool isCompiled) {
            compiled = isCompiled;
        }

        public string TypeName { get; private set; }
        public string DefaultNamespace => VProject?.DefaultNamespace;
        public VProject VProject { get; private set; }
        public SType Source { get; private set; }
        public KnowableEnum Knowable { get; internal set; }
        public SourceStateEnum SourceState { get; internal set; }

        /// <summary>
        /// Changes only SourceState; the compiled flag follows at the next PreCompileClear.
        /// </summary>
        internal void MarkUncompiled() => SourceState = SourceStateEnum.Uncompiled;

        /// <summary>
        /// Looks up the attribute container by the builder type's full name, then filters it by
        /// this type's FullName.
        /// </summary>
        public IEnumerable<AstClrAttribute> TypeAttributes(Type builderType)
            => VSolution.Solution.Config.TypeAttributesContainer.AttributesDictionary[builderType.FullName]
                .GetAttributes(FullName);

        public CompilerOutputTypeEnum CompilerOutputType { get; private set; }

        public void MakeConnectorType() => CompilerOutputType = CompilerOutputTypeEnum.Connector;

        /// <summary>
        /// DefaultNamespace is null when VProject is null, so the result then starts with a bare
        /// dot.
        /// </summary>
        public string FullName => DefaultNamespace + "." + TypeName;
    }
}
