/*
 * Checks the C# syntax trees the compiler builds for Structured Text types. Each test loads the
 * shared compiler configuration, adds the given sources to a fresh PLC project, compiles one type
 * with ParseAndCompile and reads the declarations on its TypeDeclarationTrees. A function block
 * yields four declarations (OnlineCSharpDeclarationSyntaxNodes, IOnline..., IShadow... and
 * Plain...), and an enum yields one enum declaration. The tests compare property names and types,
 * base lists, constructors and attributes, and check what hidden members and known or unknown
 * parents produce. Solution.Config is reached statically and shared by every test, so the test
 * that sets IsLibraryCapable resets it in a finally block.
 */
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler;
using vortex.compiler.Coding;
using vortex.compiler.Compiler;
using vortex.compiler.Compiler.VSolution;
using vortex.compiler.Config;
using vortex.compiler.Parser.Ast;
using vortex.compiler.SourceProvider;
using Xunit;

namespace Vortex.Tests
{
    /// <summary>
    /// Types of a small project coded through ParseAndCompile, as the compiler codes them.
    /// </summary>
    public class CodeGenerationTests
    {
        /// <summary>
        /// A one-field struct used as a member type, so that Position has to resolve to ST_Point's
        /// own generated types.
        /// </summary>
        private const string Point = @"TYPE ST_Point :
STRUCT
    X : REAL;
END_STRUCT
END_TYPE";

        /// <summary>
        /// A block with one private variable, used alone in the namespace attribute test and as the
        /// parent of FB_Axis in the EXTENDS test.
        /// </summary>
        private const string Base = @"FUNCTION_BLOCK FB_Base
VAR
    Ready : BOOL;
END_VAR";

        /// <summary>
        /// Builds a project named Plc from each (name, source) pair and compiles only the type
        /// called name; the other types are there so its references can resolve. Single throws when
        /// no type or more than one type has that name.
        /// </summary>
        private static VComplexType Compile(string name, params (string name, string source)[] types)
        {
            // The configuration is loaded with AttributeDirectives "wpf+clr" on every call, before
            // the project is made.
            Solution.Config.Load(new BuilderArgs { AttributeDirectives = "wpf+clr" });
            var project = new VProject("Plc", "Plc");
            foreach (var (typeName, source) in types)
            {
                project.UpdateOrAddVType(new SType(typeName, source));
            }
            var type = project.Types.Single(t => t.TypeName == name);
            // Only the requested type is parsed and compiled; the caller reads the result from its
            // AstNode.
            type.ParseAndCompile();
            return type;
        }

        /// <summary>
        /// The variable names that any test declares. Properties keeps only properties with these
        /// names, so members the compiler adds by itself stay out of the comparisons.
        /// </summary>
        private static readonly string[] Declared = { "Enable", "Count", "Speed", "Name", "Delay", "Values", "Position", "X", "Done", "Hidden" };

        /// <summary>
        /// "Name:Type" of each property a declared variable gave.
        /// </summary>
        private static string[] Properties(CSharpSyntaxNode declaration) =>
            ((TypeDeclarationSyntax)declaration).Members.OfType<PropertyDeclarationSyntax>()
                .Where(p => p.ExplicitInterfaceSpecifier == null && Declared.Contains(p.Identifier.Text))
                .Select(p => p.Identifier.Text + ":" + p.Type).ToArray();

        /// <summary>
        /// The base list as normalized text, such as ": FB_Base, ...", or an empty string when the
        /// declaration has none. Callers use Trim or StartsWith rather than an exact match.
        /// </summary>
        private static string Bases(CSharpSyntaxNode declaration) =>
            ((TypeDeclarationSyntax)declaration).BaseList?.NormalizeWhitespace().ToString() ?? string.Empty;

        /// <summary>
        /// Two inputs and five private variables cover base types, string, time, array and struct,
        /// and the same seven names must appear in the same order in all four declarations.
        /// </summary>
        [Fact]
        public void FunctionBlockGivesItsFourDeclarations()
        {
            var fb = Compile("FB_Axis", ("ST_Point", Point), ("FB_Axis", @"FUNCTION_BLOCK FB_Axis
VAR_INPUT
    Enable : BOOL;
    Count : INT;
END_VAR
VAR
    Speed : REAL;
    Name : STRING(80);
    Delay : TIME;
    Values : ARRAY[0..3] OF INT;
    Position : ST_Point;
END_VAR"));
            var shell = fb.AstNode.TypeDeclarationTrees;

            var members = new[] { "Enable", "Count", "Speed", "Name", "Delay", "Values", "Position" };
            foreach (var declaration in new[] { shell.OnlineCSharpDeclarationSyntaxNodes, shell.IOnlineCSharpDeclarationSyntaxNodes,
                         shell.IShadowCSharpDeclarationSyntaxNodes, shell.PlainCSharpDeclarationSyntaxNodes })
            {
                Assert.Equal(members, Properties(declaration).Select(p => p.Split(':')[0]));
            }
            // A function block gives exactly four declarations to write.
            Assert.Equal(4, shell.CSharpDeclarationSyntaxNodes.Count());

            // In the onliner each base type maps to an Onliner value type, so STRING(80) becomes
            // OnlinerString with no length. ARRAY[0..3] OF INT becomes OnlinerInt[], and the
            // struct keeps its own class name.
            Assert.Equal(new[] { "Enable:Vortex.Connector.ValueTypes.OnlinerBool", "Count:Vortex.Connector.ValueTypes.OnlinerInt",
                    "Speed:Vortex.Connector.ValueTypes.OnlinerReal", "Name:Vortex.Connector.ValueTypes.OnlinerString",
                    "Delay:Vortex.Connector.ValueTypes.OnlinerTime", "Values:Vortex.Connector.ValueTypes.OnlinerInt[]", "Position:ST_Point" },
                Properties(shell.OnlineCSharpDeclarationSyntaxNodes));
            // The other declarations map the same members to their own forms: IST_Point and
            // IOnlineBool in the interface, IShadowTime in the shadow interface, and
            // PlainerST_Point and System.Int16 for INT in the plainer.
            Assert.Contains("Position:IST_Point", Properties(shell.IOnlineCSharpDeclarationSyntaxNodes));
            Assert.Contains("Enable:Vortex.Connector.ValueTypes.Online.IOnlineBool", Properties(shell.IOnlineCSharpDeclarationSyntaxNodes));
            Assert.Contains("Delay:Vortex.Connector.ValueTypes.Shadows.IShadowTime", Properties(shell.IShadowCSharpDeclarationSyntaxNodes));
            Assert.Contains("Position:PlainerST_Point", Properties(shell.PlainCSharpDeclarationSyntaxNodes));
            Assert.Contains("Count:System.Int16", Properties(shell.PlainCSharpDeclarationSyntaxNodes));

            // A coded member is found as a property of the onliner.
            Assert.True(((CoderShellConstructible)shell).PropertyExists("Speed"));

            // The base calls of both onliner constructors pass only the names they declare.
            var constructors = ((TypeDeclarationSyntax)shell.OnlineCSharpDeclarationSyntaxNodes).Members.OfType<ConstructorDeclarationSyntax>().ToList();
            // Two constructors are expected, and every argument of each initializer must be one of
            // that constructor's own parameter names.
            Assert.Equal(2, constructors.Count);
            foreach (var constructor in constructors)
            {
                Assert.All(constructor.Initializer.ArgumentList.Arguments,
                    a => Assert.Contains(a.ToString(), constructor.ParameterList.Parameters.Select(p => p.Identifier.Text)));
            }

            // A member's construction passes its names as string literals.
            var position = ((AstConstructibleBlockNode)fb.AstNode).VarDeclarationSection.VarDeclarationGroups
                .SelectMany(g => g.VarDeclarationList).SelectMany(l => l.VarDeclarations).Single(v => v.Identifier == "Position");
            // CreateMemberConstruct builds the assignment of the member's backing field: a new
            // instance of its type with an empty verbatim string first and the variable name
            // second.
            var construct = SyntaxHelpers.CreateMemberConstruct(position);
            Assert.False(construct.ContainsDiagnostics);
            Assert.Equal("_Position = new ST_Point(@\"\", @\"Position\");", construct.NormalizeWhitespace().ToString());

            // The member's type is the struct's own generated types.
            var point = fb.VProject.Types.Single(t => t.TypeName == "ST_Point").AstNode.TypeDeclarationTrees;
            // ST_Point is compiled only as FB_Axis's dependency here, yet it carries the three
            // declaration names that the member types above refer to.
            Assert.Equal("ST_Point", ((TypeDeclarationSyntax)point.OnlineCSharpDeclarationSyntaxNodes).Identifier.Text);
            Assert.Equal("IST_Point", ((TypeDeclarationSyntax)point.IOnlineCSharpDeclarationSyntaxNodes).Identifier.Text);
            Assert.Equal("PlainerST_Point", ((TypeDeclarationSyntax)point.PlainCSharpDeclarationSyntaxNodes).Identifier.Text);
            // Its single field X gives one OnlinerReal property.
            Assert.Equal(new[] { "X:Vortex.Connector.ValueTypes.OnlinerReal" }, Properties(point.OnlineCSharpDeclarationSyntaxNodes));
        }

        [Fact]
        public void EnumGivesItsMembersAndValues()
        {
            // Idle and Run have explicit values; Stop has none.
            var type = Compile("E_Mode", ("E_Mode", @"TYPE E_Mode :
(
    Idle := 0,
    Run := 5,
    Stop
);
END_TYPE"));
            var declaration = Assert.IsType<EnumDeclarationSyntax>(type.AstNode.TypeDeclarationTrees.EnumCSharpDeclarationSyntaxNodes);

            Assert.Equal("E_Mode", declaration.Identifier.Text);
            // Values are kept as written, and Stop gets no initializer, so in C# it takes 6, one
            // past Run.
            Assert.Equal(new[] { "Idle=0", "Run=5", "Stop" },
                declaration.Members.Select(m => m.Identifier.Text + (m.EqualsValue == null ? "" : "=" + m.EqualsValue.Value)));
            // An enum gives a single declaration to write, the same node as
            // EnumCSharpDeclarationSyntaxNodes.
            Assert.Same(declaration, type.AstNode.TypeDeclarationTrees.CSharpDeclarationSyntaxNodes.Single());
        }

        [Fact]
        public void LibraryCapableTypesWithoutAddedPropertiesCarryTheNamespaceAttribute()
        {
            // Set on the shared configuration and reset in finally, so later tests compile without
            // it even if an assertion fails.
            Solution.Config.IsLibraryCapable = true;
            try
            {
                var fb = Compile("FB_Base", ("FB_Base", Base));
                // FB_Base adds no properties, yet its onliner must carry exactly one
                // TcOpenNsAttribute whose single argument holds the type's attribute text.
                var attribute = ((TypeDeclarationSyntax)fb.AstNode.TypeDeclarationTrees.OnlineCSharpDeclarationSyntaxNodes).AttributeLists
                    .SelectMany(l => l.Attributes).Single(a => a.Name.ToString() == "TcOpenNsAttribute");
                Assert.Contains("{attribute 'TcOpen.Type' := 'FB_Base'}", attribute.ArgumentList.Arguments.Single().ToString());
                // Under the same setting an enum still compiles to an enum declaration.
                var mode = Compile("E_Mode", ("E_Mode", "TYPE E_Mode :\n(\n    Idle\n);\nEND_TYPE"));
                Assert.IsType<EnumDeclarationSyntax>(mode.AstNode.TypeDeclarationTrees.EnumCSharpDeclarationSyntaxNodes);
            }
            finally { Solution.Config.IsLibraryCapable = false; }
        }

        [Fact]
        public void ExtendingKnownBlockBuildsOnItAndUnknownIsNotKnowable()
        {
            // FB_Base is in the project, so FB_Axis can resolve its parent.
            var axis = Compile("FB_Axis", ("FB_Base", Base), ("FB_Axis", @"FUNCTION_BLOCK FB_Axis EXTENDS FB_Base
VAR
    Done : BOOL;
END_VAR"));
            var shell = axis.AstNode.TypeDeclarationTrees;

            Assert.NotEqual(KnowableEnum.NotKnowable, axis.Knowable);
            // The onliner lists the parent class first and then further bases. The other three
            // declarations derive only from the parent's matching declaration.
            Assert.StartsWith(": FB_Base,", Bases(shell.OnlineCSharpDeclarationSyntaxNodes));
            Assert.Equal(": IFB_Base", Bases(shell.IOnlineCSharpDeclarationSyntaxNodes).Trim());
            Assert.Equal(": ShadowerFB_Base", Bases(shell.IShadowCSharpDeclarationSyntaxNodes).Trim());
            Assert.Equal(": PlainerFB_Base", Bases(shell.PlainCSharpDeclarationSyntaxNodes).Trim());
            // Only Done is declared in the plainer; Ready is left to PlainerFB_Base.
            Assert.Equal(new[] { "Done" }, Properties(shell.PlainCSharpDeclarationSyntaxNodes).Select(p => p.Split(':')[0]));
            // The shadow copy starts with the base's copy.
            var lazyShadow = ((TypeDeclarationSyntax)shell.OnlineCSharpDeclarationSyntaxNodes).Members.OfType<MethodDeclarationSyntax>()
                .Single(m => m.Identifier.Text == "LazyCopy" && m.ReturnType.ToString() == "LazyShadow");
            // The LazyCopy overload returning LazyShadow calls base first, so the parent's members
            // are copied before the block's own.
            Assert.Equal("base.LazyCopy(mem);", lazyShadow.Body.Statements[0].ToString());

            // FB_Missing is not in the project, so the block is marked NotKnowable and its base
            // list leaves the unknown parent out.
            var orphan = Compile("FB_Orphan", ("FB_Orphan", @"FUNCTION_BLOCK FB_Orphan EXTENDS FB_Missing
VAR
    Done : BOOL;
END_VAR"));
            Assert.Equal(KnowableEnum.NotKnowable, orphan.Knowable);
            Assert.DoesNotContain("FB_Missing", Bases(orphan.AstNode.TypeDeclarationTrees.OnlineCSharpDeclarationSyntaxNodes));
        }

        [Fact]
        public void HiddenMemberIsNotSupportedAndLeftOut()
        {
            // Hidden carries the hide attribute.
            var fb = Compile("FB_Axis", ("FB_Axis", @"FUNCTION_BLOCK FB_Axis
VAR
    Enable : BOOL;
    {attribute 'hide'}
    Hidden : INT;
END_VAR"));
            var shell = fb.AstNode.TypeDeclarationTrees;

            // Whatever the number of declarations, each keeps only Enable.
            foreach (var declaration in shell.CSharpDeclarationSyntaxNodes)
            {
                Assert.Equal(new[] { "Enable" }, Properties(declaration).Select(p => p.Split(':')[0]));
            }
        }
    }
}
