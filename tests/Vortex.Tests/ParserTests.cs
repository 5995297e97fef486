/*
 * Parses Structured Text declarations with DeclarationParser against a type registered in a new
 * VProject, and checks the syntax nodes that come out. Parse builds the type, parses the source
 * and returns the block node; it fails with the parser's messages if there are any. Members
 * flattens a group's declaration lists. The cases cover a function block with attributes, arrays
 * and addresses, a method and a property, structs, unions, enums, aliases, globals and programs,
 * and a faulty declaration run through ParseAndCompile.
 */
using System.Globalization;
using System.Linq;
using Vortex.Compiler.Parser;
using Vortex.Connector;
using vortex.compiler;
using vortex.compiler.Compiler;
using vortex.compiler.Messaging.CompilerMessaging;
using vortex.compiler.Parser.Ast;
using vortex.compiler.SourceProvider;
using vortex.compiler.ST_DeclarationParser;
using Xunit;

namespace Vortex.Tests
{
    /// <summary>
    /// Declarations parsed the way VComplexType parses them.
    /// </summary>
    public class ParserTests
    {
        /// <summary>
        /// The same VComplexType is handed to the parser, and the FunctionBlock test checks that
        /// the node's GetVType returns this object.
        /// </summary>
        private static (VComplexType type, object node) Parse(string source)
        {
            var type = new VProject("Plc", "Plc").UpdateOrAddVType(new SType("T", source));
            var tree = new DeclarationParser().Parse(source, "T", type);
            Assert.False(tree.HasErrors(), string.Join("; ", tree.ParserMessages.Select(m => m.Message)));
            return (type, TreeNodeHelpers.GetBlockNode(tree));
        }

        /// <summary>
        /// Flattens every declaration list in the group. A line such as "count, limit : INT" stays
        /// one entry with two identifiers.
        /// </summary>
        private static AstVarDeclaration[] Members(AstVarDeclarationGroup group) =>
            group.VarDeclarationList.SelectMany(l => l.VarDeclarations).ToArray();

        [Fact]
        public void FunctionBlock()
        {
            // A culture with a decimal comma, which the generated attributes do not take.
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma, yet the Range argument must still read
            // "0.5".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var (type, node) = Parse(@"{attribute 'hide'}
FUNCTION_BLOCK FB_Axis EXTENDS FB_Base
VAR_INPUT
    {Speed in mm/s} {attribute clr [ReadOnly()]} Speed : LREAL;
    Points : ARRAY[1..3] OF ST_Point; (* three *)
    {attribute clr [ReadWrite()]} {attribute clr [Description(""C:\\Data \""A\"""")]} {attribute clr [Range(0.5, 10)]} Target : LREAL;
    bIn AT %I* : BOOL;
END_VAR
VAR_OUTPUT
    Name : STRING(80); // text
END_VAR
VAR
    count, limit : INT := 5;
END_VAR");
            var fb = Assert.IsType<AstNodeFB>(node);
            Assert.Equal("FB_Axis", fb.Name);
            Assert.Equal("FB_Base", fb.Extends.Reference.QualifiedName);
            Assert.Equal("hide", fb.CodeSysAttributes.Single().AttribValue);
            Assert.Same(type, fb.GetVType());

            var groups = fb.VarDeclarationSection.VarDeclarationGroups;
            Assert.Equal(new[] { VarDeclarationGroupTypeEnumerator.VAR_INPUT, VarDeclarationGroupTypeEnumerator.VAR_OUTPUT, VarDeclarationGroupTypeEnumerator.VAR },
                groups.Select(g => g.GroupType));

            var inputs = Members(groups[0]);
            Assert.Equal("LREAL", inputs[0].VarType.BuiltInTypeName);
            // A brace comment without the attribute keyword becomes the documentation comment, and
            // the clr ReadOnly attribute sets IsReadOnly. ReadWrite on Target leaves it false.
            Assert.Equal("Speed in mm/s", inputs[0].DocumentationComment);
            Assert.True(inputs[0].IsReadOnly);
            Assert.True(inputs[1].IsArray);
            Assert.Equal("ST_Point", inputs[1].VarType.Qualified.QualifiedName);
            // ARRAY[1..3] gives the upper bound 4, one past the declared bound. It also gives four
            // indexers counted from zero, [0] to [3].
            Assert.Equal(new[] { "4" }, inputs[1].Array.UpperBounds);
            Assert.Equal(new[] { "[0]", "[1]", "[2]", "[3]" }, inputs[1].Array.Indexers);
            Assert.False(inputs[2].IsReadOnly);
            // The Description argument keeps its quotes and backslash escapes exactly as written
            // in the source.
            Assert.Equal(@"""C:\\Data \""A\""""", inputs[2].ClrAttributes[1].AttributeArguments.Single().AttributeValue);
            Assert.Equal("0.5", inputs[2].ClrAttributes[2].AttributeArguments.First().AttributeValue);
            // AT %I* maps to the physical address type Input.
            Assert.Equal("Input", inputs[3].PhysicalAddressType);

            Assert.Equal("STRING", Members(groups[1])[0].VarType.BuiltInTypeName);

            var local = Members(groups[2]).Single();
            Assert.Equal(new[] { "count", "limit" }, local.Identifiers);
            // Trim is applied, so surrounding whitespace in the stored initial value does not
            // matter.
            Assert.Equal("5", local.InitValue.Trim());
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void MethodAndProperty()
        {
            var method = Assert.IsType<AstMethodDeclaration>(Parse(@"{Moves the axis}
METHOD PUBLIC MoveTo : BOOL
VAR_INPUT
    Position : LREAL;
    Velocity : LREAL;
END_VAR").node);
            Assert.Equal("MoveTo", method.Name);
            Assert.Equal("BOOL", method.Returns.BuiltInTypeName);
            Assert.Equal("Moves the axis", method.DocumentationComment);
            Assert.Equal(new[] { "Position", "Velocity" },
                Members(method.VarDeclarationSection.VarDeclarationGroups.Single()).Select(v => v.Identifier));

            var property = Assert.IsType<AstPropertyDeclaration>(Parse("PROPERTY PUBLIC Speed : LREAL").node);
            Assert.Equal("Speed", property.Name);
            Assert.Equal("LREAL", property.Returns.BuiltInTypeName);
        }

        [Fact]
        public void TypesProgramsAndGlobals()
        {
            var st = Assert.IsType<AstNodeSTRUCT>(Parse("TYPE ST_Point :\nSTRUCT\n    X : REAL;\n    Y : REAL;\nEND_STRUCT\nEND_TYPE").node);
            Assert.Equal("ST_Point", st.Name);
            Assert.Equal(new[] { "X", "Y" }, Members(st.VarDeclarationSection.VarDeclarationGroups.Single()).Select(v => v.Identifier));

            var union = Assert.IsType<AstNodeUNION>(Parse("TYPE U_Word :\nUNION\n    W : WORD;\n    B : ARRAY[0..1] OF BYTE;\nEND_UNION\nEND_TYPE").node);
            Assert.Equal(new[] { "W", "B" }, Members(union.VarDeclarationSection.VarDeclarationGroups.Single()).Select(v => v.Identifier));

            var en = Assert.IsType<AstNodeENUM>(Parse("TYPE E_State :\n(\n    Idle := 0,\n    Busy,\n    Done := 10\n) INT;\nEND_TYPE").node);
            Assert.Equal("E_State", en.Name);
            Assert.Equal(new[] { "Idle", "Busy", "Done" }, en.EnumItems.Select(i => i.Identifier));
            // Only explicit values are stored: Idle := 0 gives 0, Busy gives null rather than a
            // counted 1, and Done := 10 gives 10.
            Assert.Equal(new object[] { 0, null, 10 }, en.EnumItems.Select(i => (object)i.Value));

            // The alias only has to parse without errors.
            Parse("TYPE T_Id : DINT; END_TYPE");

            var gvl = Assert.IsType<AstNodeGVL>(Parse("VAR_GLOBAL\n    Counter : UDINT;\nEND_VAR").node);
            Assert.Equal("Counter", Members(gvl.VarDeclarationSection.VarDeclarationGroups.Single()).Single().Identifier);

            var program = Assert.IsType<AstNodePROGRAM>(Parse("[NS : 'Line.Cell' NAME : 'MAIN']\nPROGRAM MAIN\nVAR\n    Axis : FB_Axis;\nEND_VAR").node);
            Assert.Equal("MAIN", program.Name);
            // The NS value of the header line becomes the program's namespace.
            Assert.Equal("Line.Cell", program.Namespace);
        }

        [Fact]
        public void SyntaxErrorMakesTypeNotKnowable()
        {
            var project = new VProject("Plc", "Plc");
            // "a INT;" lacks the colon between name and type, so parsing fails.
            var type = project.UpdateOrAddVType(new SType("FB_Bad", "FUNCTION_BLOCK FB_Bad\nVAR\n    a INT;\nEND_VAR"));

            type.ParseAndCompile();

            // After the failed parse the type is NotKnowable with no syntax node, the project
            // turns Unhealthy, and TypeComplexity reads Class. The message is looked for with
            // Contains because Messenger.Messages is reached through the type name and can hold
            // messages from other parses.
            Assert.Equal(KnowableEnum.NotKnowable, type.Knowable);
            Assert.Equal(UnitHealth.Unhealthy, project.ProjectHealth);
            Assert.Null(type.AstNode);
            Assert.Equal(TypeComplexityEnum.Class, type.TypeComplexity);
            Assert.Contains(Messenger.Messages, m => m.Type == "FB_Bad" && m.Line == 2);

            // A declaration the grammar takes but the nodes refuse is reported the same way.
            var reference = new DeclarationParser().Parse("FUNCTION_BLOCK FB_Ref\nVAR\n    r : REFERENCE TO INT;\nEND_VAR", "FB_Ref", null);
            // With null in place of a type, the refusal shows up among the tree's own
            // ParserMessages.
            Assert.Contains(reference.ParserMessages, m => m.Message == Constants.MissingReferenceCaretError);
        }
    }
}
