/*
 * Loads a copy of the sample solution through DirectSolution and checks what its readers produce.
 * Each test takes a copy from CommandLineTests.CopySample and edits the copy's files where the
 * case needs it. It then reads the single PLC project through Load. The cases cover declaration
 * and body texts, references and versions, the files the connector project receives, and a listed
 * file missing from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Vortex.Adapter.Project;
using Vortex.Adapter.Project.Direct;
using Xunit;

namespace Vortex.Tests
{
    /// <summary>
    /// The solution readers on a copy of tests/Sample (the jobs write into the connector's folder),
    /// without a shell.
    /// </summary>
    public class DirectSolutionTests
    {
        /// <summary>
        /// xunit makes one instance per test, so this static switch is cleared before each test,
        /// and it stays cleared for the rest of the run.
        /// </summary>
        public DirectSolutionTests()
        {
            VsInstance.DoRequireOpenSolution = false;
        }

        private static IPlcProject Load(string sample)
        {
            return DirectSolution.Create(Path.Combine(sample, "Sample.sln")).PlcProjectsList.Single();
        }

        [Fact]
        public void CreateReadsEveryBlockOfThePlcProject()
        {
            var sample = CommandLineTests.CopySample();
            // A reference group with an item that is no "name, version, vendor" triple, and a pre-release connector.
            var plcProject = Path.Combine(sample, "Sample", "Demo", "Demo.plcproj");
            // The bare Tc2_Standard, the Tc3_Module triple and the placeholder resolution all feed
            // the GetPlcReferences assertion at the end of the test.
            File.WriteAllText(plcProject, File.ReadAllText(plcProject).Replace("</Project>", "<ItemGroup><LibraryReference Include=\"Tc2_Standard\" /><LibraryReference Include=\"Tc3_Module, 3.3.21.0, Beckhoff\" /></ItemGroup>"
                + "<ItemGroup><PlaceholderResolution Include=\"AxisLib\"><Resolution>AxisLib, 1.2.0.0 (Vortex.Library)</Resolution></PlaceholderResolution></ItemGroup></Project>"));
            var connector = Path.Combine(sample, "DemoConnector", "DemoConnector.csproj");
            // Makes the connector's InformationalVersion the pre-release 1.0.0-beta.5, which the
            // Twin's assembly version below reads as 1.0.0.5.
            File.WriteAllText(connector, File.ReadAllText(connector).Replace("<InformationalVersion>1.0.0<", "<InformationalVersion>1.0.0-beta.5<"));
            var project = Load(sample);

            Assert.Equal(("Demo", "Demo"), (project.Name, project.Namespace));
            // Every declaration text opens with an [NS ... NAME ...] header line. Struct, union
            // and alias headers also carry a kind tag, and enum and global list headers do not.
            Assert.StartsWith("[NS : 'Demo' NAME : 'ST_Settings'] [STRUCT]\nTYPE ST_Settings :\nSTRUCT", project.StructBlocks.Single().DeclarationText);
            Assert.StartsWith("[NS : 'Demo' NAME : 'U_Raw'] [UNION]\nTYPE U_Raw :\nUNION", project.UnionBlocks.Single().DeclarationText);
            Assert.StartsWith("[NS : 'Demo' NAME : 'T_Name'] [ALIAS]\nTYPE T_Name : STRING(40);", project.AliasBlocks.Single().DeclarationText);
            Assert.StartsWith("[NS : 'Demo' NAME : 'E_Mode']\n{attribute 'qualified_only'}", project.EnumBlocks.Single().DeclarationText);
            Assert.StartsWith("[NS : 'Demo' NAME : 'GVL_Demo']\n{attribute 'qualified_only'}\nVAR_GLOBAL", project.GlobalVariableTables.Single().DeclarationText);

            var main = project.ProgramBlocks.Single();
            Assert.StartsWith("[NS : 'Demo' NAME : 'MAIN']\nPROGRAM MAIN\nVAR\n", main.DeclarationText);
            Assert.StartsWith("Motor(Enable := GVL_Demo.Running", main.ImplementationText);

            var fb = project.FunctionBlocks.Single();
            Assert.StartsWith("[NS : 'Demo' NAME : 'FB_Motor']\n{attribute clr [System.ComponentModel.Category(\"Drives\")]}\nFUNCTION_BLOCK FB_Motor\nVAR_INPUT", fb.DeclarationText);
            var method = fb.Methods.Single();
            Assert.Equal(("FB_Motor", "Start"), (method.BlockName, method.MethodName));
            // The method declaration starts with a newline before its header, and its
            // implementation is the declaration, then a blank line, then the body.
            Assert.StartsWith("\n[NS : 'Demo' NAME : 'FB_Motor']\nMETHOD Start : BOOL\nVAR_INPUT", method.Declaration);
            Assert.EndsWith("END_VAR\n\n_speed := MIN(Target, _settings.MaxSpeed);\nStart := TRUE;", method.Implementation);
            var property = fb.Properties.Single();
            Assert.Equal("[NS : 'Demo' NAME : 'FB_Motor']\nPROPERTY Speed : REAL", property.Declaration);
            Assert.Equal(property.Declaration + "\n//~Speed := _speed;//~", property.GetImplementation);
            Assert.Equal(property.Declaration + "\n//~_speed := Speed;//~", property.SetImplementation);

            // The connector's package reference, found in the global packages folder with its own dependencies.
            Assert.Contains(((PlcProject)project).Twin.References, r => r.ReferencePath.EndsWith(Path.Combine("netstandard.library", "1.6.1")));
            Assert.Equal("1.0.0.5", ((PlcProject)project).Twin.GetAssemblyVersion());
            // A pre-release tag with no number after it gives 0 as the fourth part, so 1.0.0-beta
            // becomes 1.0.0.0.
            Assert.Equal("1.0.0.0", TwinProject.GetVersionAsString("1.0.0-beta"));
            Assert.Equal(new[] { ("Tc3_Module", "3.3.21.0", "Beckhoff"), ("AxisLib", "1.2.0.0", "Vortex.Library") }, ((PlcProject)project).GetPlcReferences());
        }

        [Fact]
        public void ConnectorGetsGeneratedSourcesAndLocalizations()
        {
            var sample = CommandLineTests.CopySample();
            var project = Load(sample);
            // Builds out/Demo with src, loc and lib folders, puts a generated source in src and a
            // version.info in lib, and points the config at src and lib.
            var output = Directory.CreateDirectory(Path.Combine(sample, "out", "Demo", "src")).FullName;
            Directory.CreateDirectory(Path.Combine(sample, "out", "Demo", "loc"));
            File.WriteAllText(Path.Combine(output, "Demo.g.cs"), "// generated");
            var library = Directory.CreateDirectory(Path.Combine(sample, "out", "Demo", "lib")).FullName;
            File.WriteAllText(Path.Combine(library, "version.info"), "1.0.0.0");
            var config = OutputProjectConfig.Create();
            config.SourceOutputDirectory = output;
            config.LibraryOutputDirectory = library;

            project.AddOrUpdateConnectorProject(config);
            // Two keys that differ only in case are given. The resource file ends up with one data
            // element, the first one, "Start".
            project.GenerateLocalizationResources(config, new List<(string, string, string)> { ("Start", "string", "Start motor"), ("START", "string", "other") });

            var connector = Path.Combine(sample, "DemoConnector");
            // The connector project receives the source under out/_generated and the library's
            // version.info under out/_meta.
            Assert.Equal("// generated", File.ReadAllText(Path.Combine(connector, "out", "_generated", "Demo.g.cs")));
            Assert.Equal("1.0.0.0", File.ReadAllText(Path.Combine(connector, "out", "_meta", "version.info")));
            var data = XDocument.Load(Path.Combine(connector, "Properties", "Localizations.resx")).Root.Elements("data").Single();
            Assert.Equal(("Start", "Start motor"), ((string)data.Attribute("name"), (string)data.Element("value")));
        }

        [Fact]
        public void MissingCompileItemFileThrowsFileNotFound()
        {
            var sample = CommandLineTests.CopySample();
            var missing = Path.Combine(sample, "Sample", "Demo", "POUs", "MAIN.TcPOU");
            // MAIN.TcPOU stays listed in Demo.plcproj but is gone from disk, so loading must fail
            // with that path in both FileName and the message.
            File.Delete(missing);

            var ex = Assert.Throws<FileNotFoundException>(() => Load(sample));

            Assert.Equal(missing, ex.FileName);
            Assert.StartsWith($"File '{missing}' is contained in the project but does not exist in the file system.", ex.Message);
        }
    }
}
