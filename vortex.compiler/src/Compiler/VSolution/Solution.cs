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
        /// Each PLC project with its compiler project, the names of its own blocks and, with -x, a
        /// compiler project for each of its external projects; the other types come from its
        /// references and external projects and are there to be extended.
        /// </summary>
        private static List<(IPlcProject Plc, VProject Project, List<string> Own, List<VProject> Externals)> projects = new List<(IPlcProject, VProject, List<string>, List<VProject>)>();

        public static IEnumerable<VProject> Projects => projects.Select(p => p.Project);

        public static void CompileSolutionProject()
        {
            projects = new List<(IPlcProject, VProject, List<string>, List<VProject>)>();
            foreach (var plcProject in AdapterSolution.PlcProjectsList)
            {
                var project = new VProject(plcProject.Name, plcProject.Namespace);
                var externals = new List<VProject>();
                foreach (var external in Config.DoInferUnknownTypes ? plcProject.ExternalProjects : new List<IPlcProject>())
                {
                    // Known to the project, and coded in their own namespace to be written.
                    var blocks = external.EnumBlocks.Concat(external.FunctionBlocks).ToList();
                    AddTypes(project, blocks);
                    var externalProject = new VProject(external.Name, external.Namespace);
                    AddTypes(externalProject, blocks);
                    externals.Add(externalProject);
                }
                foreach (var reference in plcProject.References.Where(r => r.PseudoProject != null))
                {
                    AddTypes(project, reference.PseudoProject.DeclarationBlocks);
                }
                projects.Add((plcProject, project, AddTypes(project, plcProject.DeclarationBlocks), externals));
            }
        }

        private static List<string> AddTypes(VProject project, IEnumerable<IDeclarationBlock> blocks)
        {
            var names = new List<string>();
            foreach (var block in blocks)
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
            foreach (var type in projects.SelectMany(p => p.Project.Types.Concat(p.Externals.SelectMany(e => e.Types))).ToList())
            {
                type.ParseAndCompile();
            }
        }

        /// <summary>
        /// Writes out/&lt;project&gt;/src/&lt;type&gt;.cs for each of the project's own knowable types and
        /// the project's twin class, and out/&lt;project&gt;/externals/&lt;namespace&gt;/&lt;type&gt;.cs for
        /// each knowable external type the sources do not declare, then hands the folders to the
        /// project's connector and writes its localization resources (out/&lt;project&gt;/loc).
        /// </summary>
        public static void GenerateSources()
        {
            foreach (var (plcProject, project, own, externals) in projects)
            {
                var outputConfig = OutputProjectConfig.Create();
                outputConfig.ProjectOutputDirectory = Path.Combine(Config.OutputDirectory, plcProject.Name);
                outputConfig.SourceOutputDirectory = Path.Combine(outputConfig.ProjectOutputDirectory, "src");
                outputConfig.LibraryOutputDirectory = Path.Combine(outputConfig.ProjectOutputDirectory, "lib");
                outputConfig.PublishLibraries = Config.CreatePlcLibraries;
                Directory.CreateDirectory(outputConfig.SourceOutputDirectory);
                Directory.CreateDirectory(outputConfig.LibraryOutputDirectory);
                Directory.CreateDirectory(Path.Combine(outputConfig.ProjectOutputDirectory, "loc"));

                WriteSources(project.Types.Where(t => own.Contains(t.TypeName)), outputConfig.SourceOutputDirectory);
                foreach (var external in externals)
                {
                    var directory = Directory.CreateDirectory(Path.Combine(outputConfig.ProjectOutputDirectory, "externals", external.DefaultNamespace)).FullName;
                    WriteSources(external.Types.Where(t => !own.Contains(t.TypeName)), directory);
                    outputConfig.ExternalSourcesOutput = outputConfig.ExternalSourcesOutput.Append((external.DefaultNamespace, directory)).ToList();
                }
                outputConfig.LinkInferredTypes = Config.DoInferUnknownTypes;
                File.WriteAllText(Path.Combine(outputConfig.SourceOutputDirectory, project.ProjectName + ConnectorBuilder.TwinObjectSuffix + ".cs"),
                    SyntaxFactory.ParseCompilationUnit(ConnectorBuilder.GetConnectorSource(project)).NormalizeWhitespace().ToFullString());

                plcProject.AddOrUpdateConnectorProject(outputConfig);
                plcProject.GenerateLocalizationResources(outputConfig, new List<(string, string, string)>());
            }
        }

        /// <summary>
        /// &lt;directory&gt;/&lt;type&gt;.cs for each knowable type, in the namespace of its compiler project.
        /// </summary>
        private static void WriteSources(IEnumerable<VComplexType> types, string directory)
        {
            foreach (var type in types.Where(t => t.Knowable != KnowableEnum.NotKnowable))
            {
                var unit = SyntaxFactory.CompilationUnit()
                    .AddUsings(Adapters.Connector.RequiredNamespaces.Select(n => SyntaxFactory.UsingDirective(SyntaxFactory.ParseName(n))).ToArray())
                    .AddMembers(SyntaxFactory.NamespaceDeclaration(SyntaxFactory.ParseName(type.DefaultNamespace))
                        .AddMembers(type.AstNode.TypeDeclarationTrees.CSharpDeclarationSyntaxNodes.OfType<MemberDeclarationSyntax>().ToArray()));
                File.WriteAllText(Path.Combine(directory, type.TypeName + ".cs"), unit.NormalizeWhitespace().ToFullString());
            }
        }
    }
}
