using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Vortex.Adapter.Project;
using vortex.compiler.Coding;
using vortex.compiler.Compiler.VSolution.Config;
using vortex.compiler.SourceProvider;

namespace vortex.compiler.Compiler.VSolution
{
    /// <summary>
    /// The solution being compiled: its settings, its PLC projects as compiler projects, and the
    /// steps that parse them and write their sources.
    /// </summary>
    public static class Solution
    {
        public static SolutionConfig Config { get; } = new SolutionConfig();

        /// <summary>
        /// Loaded on first use from the settings' solution file, and the same for the whole run.
        /// </summary>
        public static ISolution AdapterSolution => Adapters.GetSolution(Config.SolutionFile,
            Config.XmlRetrieval ? Adapters.RetrieverType.AIXML : Adapters.RetrieverType.DIRECT);

        /// <summary>
        /// Each PLC project with its compiler project and the names of its own blocks; the other
        /// types come from its references and are there to be extended.
        /// </summary>
        private static List<(IPlcProject Plc, VProject Project, List<string> Own)> projects = new List<(IPlcProject, VProject, List<string>)>();

        public static IEnumerable<VProject> Projects => projects.Select(p => p.Project);

        public static void CompileSolutionProject()
        {
            projects = new List<(IPlcProject, VProject, List<string>)>();
            foreach (var plcProject in AdapterSolution.PlcProjectsList)
            {
                var project = new VProject(plcProject.Name, plcProject.Namespace);
                foreach (var reference in plcProject.References.Where(r => r.PseudoProject != null))
                {
                    AddTypes(project, reference.PseudoProject);
                }
                projects.Add((plcProject, project, AddTypes(project, plcProject)));
            }
        }

        private static List<string> AddTypes(VProject project, IPlcProject plcProject)
        {
            var names = new List<string>();
            foreach (var block in plcProject.DeclarationBlocks)
            {
                var implementation = block as IImplementationBlock;
                project.UpdateOrAddVType(new SType(block.Name, block.DeclarationText,
                    implementation?.Methods.Select(m => new SMethod(m.MethodName, m.Declaration)),
                    implementation?.Properties.Select(p => new SProperty(p.PropertyName, p.Declaration))));
                names.Add(block.Name);
            }
            return names;
        }

        public static void ParseAndCompile()
        {
            foreach (var type in projects.SelectMany(p => p.Project.Types).ToList())
            {
                type.ParseAndCompile();
            }
        }

        /// <summary>
        /// Writes out/&lt;project&gt;/src/&lt;type&gt;.cs for each of the project's own knowable types and
        /// the project's twin class, then hands the folder to the project's connector and writes
        /// its localization resources (out/&lt;project&gt;/loc).
        /// </summary>
        public static void GenerateSources()
        {
            foreach (var (plcProject, project, own) in projects)
            {
                var outputConfig = OutputProjectConfig.Create();
                outputConfig.ProjectOutputDirectory = Path.Combine(Config.OutputDirectory, plcProject.Name);
                outputConfig.SourceOutputDirectory = Path.Combine(outputConfig.ProjectOutputDirectory, "src");
                outputConfig.LibraryOutputDirectory = Path.Combine(outputConfig.ProjectOutputDirectory, "lib");
                outputConfig.PublishLibraries = Config.CreatePlcLibraries;
                Directory.CreateDirectory(outputConfig.SourceOutputDirectory);
                Directory.CreateDirectory(outputConfig.LibraryOutputDirectory);
                Directory.CreateDirectory(Path.Combine(outputConfig.ProjectOutputDirectory, "loc"));

                foreach (var type in project.Types.Where(t => own.Contains(t.TypeName) && t.Knowable != KnowableEnum.NotKnowable))
                {
                    var unit = SyntaxFactory.CompilationUnit()
                        .AddUsings(Adapters.Connector.RequiredNamespaces.Select(n => SyntaxFactory.UsingDirective(SyntaxFactory.ParseName(n))).ToArray())
                        .AddMembers(SyntaxFactory.NamespaceDeclaration(SyntaxFactory.ParseName(project.DefaultNamespace))
                            .AddMembers(type.AstNode.TypeDeclarationTrees.CSharpDeclarationSyntaxNodes.OfType<MemberDeclarationSyntax>().ToArray()));
                    File.WriteAllText(Path.Combine(outputConfig.SourceOutputDirectory, type.TypeName + ".cs"), unit.NormalizeWhitespace().ToFullString());
                }
                File.WriteAllText(Path.Combine(outputConfig.SourceOutputDirectory, project.ProjectName + ConnectorBuilder.TwinObjectSuffix + ".cs"),
                    SyntaxFactory.ParseCompilationUnit(ConnectorBuilder.GetConnectorSource(project)).NormalizeWhitespace().ToFullString());

                plcProject.AddOrUpdateConnectorProject(outputConfig);
                plcProject.GenerateLocalizationResources(outputConfig, new List<(string, string, string)>());
            }
        }
    }
}
