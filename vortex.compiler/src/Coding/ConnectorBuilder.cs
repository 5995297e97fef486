/*
 * Synthesises source text for a connector type named after the project plus "SignalR", registers
 * it on the project, parses and compiles it, and returns its generated C# syntax nodes. The source
 * holds one nested partial class per root type, each tagged with a SignalR attribute naming that
 * type's TwinCAT hub.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp;
using vortex.compiler.Compiler;
using vortex.compiler.SourceProvider;

namespace vortex.compiler.Coding
{
    public class ConnectorBuilder
    {
        public static IEnumerable<CSharpSyntaxNode> Build(VProject project)
        {
            // UpdateOrAddVType registers the synthesised source under the connector name;
            // MakeConnectorType and ParseAndCompile then run in that order before the AST is read.
            var connectorType = project.UpdateOrAddVType(
                new SType(project.ProjectName + TwinObjectSuffix,
                GetConnectorSource(project)));

            connectorType.MakeConnectorType();
            connectorType.ParseAndCompile();

            return connectorType.AstNode.TypeDeclarationTrees.CSharpDeclarationSyntaxNodes;
        }

        /// <summary>
        /// Public and mutable; changing it changes both the connector type name and the generated
        /// class name.
        /// </summary>
        public static string TwinObjectSuffix = "SignalR";

        public static string GetConnectorSource(VProject project)
        {
            string model = string.Empty;

            // In this interpolated verbatim string "{{" emits one brace opening the namespace, and
            // the appended "{" opens the class.
            model =
            $@"
                namespace {project.DefaultNamespace}{{
                    public partial class {project.ProjectName}{TwinObjectSuffix}" + "{";

            // For project Plant, namespace P and root type Motor, this adds "[SignalR(HubType =
            // typeof(MotorTwinCATHub))] public partial class Motor : ICodePropertyMembers { }"
            // inside PlantSignalR.
            foreach (VComplexType rootType in project.RootTypes)
            {
                model += $@"
                              [SignalR(HubType = typeof({rootType.TypeName}TwinCATHub))]
                                  public partial class {rootType.TypeName} " + " : ICodePropertyMembers { }";
            }

            // Closes the outer class and then the namespace; with no root types the result is an
            // empty class.
            model += "}}";

            return model;
        }
    }
}
