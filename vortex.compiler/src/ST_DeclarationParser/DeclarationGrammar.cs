/*
 * Describes, as an Irony grammar, the declaration part of IEC 61131-3 Structured Text units, with
 * nine root alternatives such as function blocks, programs, global variable lists, structs and
 * aliases. Terminals and nonterminals are public readonly fields, most created by field
 * initializers and the rest by ToTerm in the constructor. The constructor then wires their Rule
 * expressions together, partly through helper methods, and makes BLOCK the root. Because CreateAst
 * is set, nonterminals given a node type turn into AST nodes of that type when BuildAst runs over
 * a parse tree. Instance builds one grammar lazily and returns that same object on every later
 * read.
 */
namespace vortex.compiler.ST_DeclarationParser
{
    using Irony.Ast;
    using Irony.Parsing;
    using vortex.compiler.Parser.Ast;
    using Vortex.Compiler.Parser;

    public partial class DeclarationGrammar : Grammar
    {
        /// <summary>
        /// Holds the grammar made by the first read of Instance and stays null until then.
        /// </summary>
        private static DeclarationGrammar instance;

        /// <summary>
        /// Root nonterminal; its rule accepts exactly one declaration, so one input holds one unit.
        /// </summary>
        public readonly NonTerminal BLOCK = new NonTerminal("BLOCK", typeof(AstConstructibleBlockNode));
        public readonly NonTerminal FB = new NonTerminal("FB", typeof(AstNodeFB));
        public readonly NonTerminal METHOD_DECLARATION = new NonTerminal("METHOD_DECLARATION", typeof(AstMethodDeclaration));

        /// <summary>
        /// Storage-class keywords that RETAIN_PERSISTENT and VAR_DECLARATION_GROUP_PROPERTIES
        /// combine.
        /// </summary>
        public readonly KeyTerm CONSTANT = new KeyTerm("CONSTANT", "CONSTANT");
        public readonly KeyTerm PERSISTENT = new KeyTerm("PERSISTENT", "PERSISTENT");
        public readonly KeyTerm RETAIN = new KeyTerm("RETAIN", "RETAIN");
        public readonly NonTerminal RETAIN_PERSISTENT = new NonTerminal("RETAIN_PERSISTENT");
        public readonly Terminal FUNCTION_BLOCK = new KeyTerm("FUNCTION_BLOCK", "FUNCTION_BLOCK");
        public readonly Terminal METHOD = new KeyTerm("METHOD", "METHOD");
        /// <summary>
        /// Names of units, variables and the parts of dotted names; Irony's AllowsEscapes option
        /// lets escape sequences appear inside a name.
        /// </summary>
        public readonly IdentifierTerminal IDENTIFIER = new IdentifierTerminal("IDENTIFIER", IdOptions.AllowsEscapes) { };
        public readonly NonTerminal CommaSeparatedIdentifiers = new NonTerminal("CommaSeparatedIdentifiers");
        public readonly Terminal AT = new KeyTerm("AT", "AT");

        public readonly MultiLineCommentTerminal MULTILINE_COMMENT = new MultiLineCommentTerminal("MULTILINE_COMMENT", "(*", "*)");
        public readonly CommentTerminal MULTILINE_COMMENT_IGNORE = new CommentTerminal("MULTILINE_COMMENT_IGNORE", "/*", "*/");
        public readonly SingleLineCommentTerminal SINGLE_LINE_COMMENT = new SingleLineCommentTerminal("SINGLE_LINE_COMMENT", "//", "(*", "*)", "{", "}", "[");

        /// <summary>
        /// Both use the single quote, as Structured Text strings do; CSharpStringLiteral below uses
        /// the double quote instead.
        /// </summary>
        public readonly StringLiteral STRING_LITERAL = new StringLiteral("STRING_LITERAL", "\'");
        public readonly StringLiteral CODESYS_ATTRIBUTE_VALUE = new StringLiteral("CODESYS_ATTRIBUTE_VALUE", "\'");
        public readonly StringLiteral CSharpStringLiteral = new StringLiteral("CSharpStringLiteral", "\"");
        public readonly NumberLiteral CSharpNumberLiteral = new NumberLiteral("CSharpNumberLiteral");
        public readonly NonTerminal CSharpQualifiedIdentifier = new NonTerminal("CSharpQualifiedIdentifier", typeof(AstCSharpQualifiedIdentifier));
        public readonly IdentifierTerminal CSharpIdentifier = new IdentifierTerminal("CSharpIdentifier");
        public readonly NonTerminal CSharpTypeOfExpression = new NonTerminal("CSharpTypeOfExpression", typeof(AstClrCSharpTypeofExpression));
        public readonly NonTerminal UNIT_MANIFEST = new NonTerminal("UNIT_MANIFEST");
        public readonly NonTerminal UNIT_MANIFEST_NAMESPACE = new NonTerminal("UNIT_MANIFEST_NAMESPACE");
        public readonly NonTerminal UNIT_MANIFEST_NAME = new NonTerminal("UNIT_MANIFEST_NAME");

        public readonly NonTerminal VAR = new NonTerminal("VAR", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_DECLARATION_GROUP = new NonTerminal("VAR_DECLARATION_GROUP", typeof(AstVarDeclarationGroup));
        public readonly NonTerminal VAR_DECLARATION_GROUP_PROPERTIES = new NonTerminal("VAR_DECLARATION_GROUP_PROPERTIES", typeof(AstVarDeclarationGroupProperties));
        public readonly NonTerminal VAR_DECLARATION_LIST = new NonTerminal("VAR_DECLARATION_LIST", typeof(AstVarDeclarationList));
        public readonly NonTerminal VAR_DECLARATION_SECTION = new NonTerminal("VAR_DECLARATION_SECTION", typeof(AstVarDeclarationSection));
        public readonly NonTerminal VAR_IN_OUT = new NonTerminal("VAR_IN_OUT", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_INPUT = new NonTerminal("VAR_INPUT", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_INST = new NonTerminal("VAR_INST", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_OUTPUT = new NonTerminal("VAR_OUTPUT", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_STAT = new NonTerminal("VAR_STAT", typeof(AstVarSectionNode));
        public readonly NonTerminal VAR_TEMP = new NonTerminal("VAR_TEMP", typeof(AstVarSectionNode));
        /// <summary>
        /// Set in the constructor with ToTerm, which also registers it in KeyTerms.
        /// </summary>
        public readonly Terminal END_VAR;
        public readonly NonTerminal VAR_DECLARATION = new NonTerminal("VAR_DECLARATION", typeof(AstVarDeclaration));
        public readonly NonTerminal PHYSICAL_ADDRESS = new NonTerminal("PHYSICAL_ADDRESS");
        public readonly NonTerminal QUALIFIED_IDENTIFIER = new NonTerminal("QUALIFIED_IDENTIFIER", typeof(AstQualifiedIdentifier));
        public readonly NonTerminal VALUE_INITIALIZER = new NonTerminal("VALUE_INITIALIZER");
        public readonly NonTerminal BUILT_IN_TYPE = new NonTerminal("BUILT_IN_TYPE", typeof(AstBuiltInTypeNode));
        public readonly NonTerminal BUILT_IN_OR_QUALIFIED = new NonTerminal("BUILTIN_OR_QUALIFIED", typeof(AstBuiltInOrQualified));
        public readonly NonTerminal TYPE_IDENTIFIER = new NonTerminal("TYPE_IDENTIFIER");
        public readonly NonTerminal TYPE_INITIALIZER = new NonTerminal("TYPE_INITIALIZER");
        public readonly NonTerminal RETURN_TYPE = new NonTerminal("RETURN_TYPE");
        public readonly KeyTerm ARRAY = new KeyTerm("ARRAY", "ARRAY");
        public readonly NonTerminal ARRAY_START_INDEX = new NonTerminal("ARRAY_START_INDEX");
        public readonly NonTerminal ARRAY_END_INDEX = new NonTerminal("ARRAY_END_INDEX");
        /// <summary>
        /// AllowSign accepts a leading sign, so a lower bound such as -5 is read as one literal.
        /// </summary>
        public readonly NumberLiteral ARRAY_START_INDEX_NUMBER_LITERAL = new NumberLiteral("ARRAY_START_INDEX_NUMBER_LITERAL", NumberOptions.AllowSign);
        public readonly NumberLiteral ARRAY_END_INDEX_NUMBER_LITERAL = new NumberLiteral("ARRAY_START_INDEX_NUMBER_LITERAL", NumberOptions.AllowSign);
        public readonly NonTerminal ARRAY_DECLARATION = new NonTerminal("ARRAY_DECLARATION", typeof(AstArray));
        public readonly NonTerminal ARRAY_SIZE_DECLARATION = new NonTerminal("ARRAY_SIZE_DECLARATION");
        public readonly NonTerminal ARRAY_MULTIDIM_SIZE_DECLARATION = new NonTerminal("ARRAY_MULTIDIM_SIZE_DECLARATION");
        public readonly NonTerminal ARRAY_RANKINGS = new NonTerminal("ARRAY_RANKINGS");
        /// <summary>
        /// Captures the raw initial-value text up to, but not including, the next ';', which leaves
        /// that semicolon for VAR_DECLARATION's own semiColon; AllowEof also accepts text running
        /// to the end of input. In x : INT := 5 + 3; the literal holds 5 + 3, unparsed.
        /// </summary>
        public readonly FreeTextLiteral InitValue = new FreeTextLiteral("InitValue", FreeTextOptions.AllowEof, ";");
        /// <summary>
        /// ConsumeTerminator swallows the closing ')', which is why TYPE_INITIALIZER has no
        /// bracketClose after this literal; the text ends at the first ')' met.
        /// </summary>
        public readonly FreeTextLiteral TypeInitializerTextLiteral = new FreeTextLiteral("TypeInitializerTextLiteral", FreeTextOptions.ConsumeTerminator, ")");
        public readonly NonTerminal VariableInitialized = new NonTerminal("VariableInitialized");
        /// <summary>
        /// Takes the text after AT up to the colon that starts the type, leaving the colon itself
        /// for VAR_DECLARATION; in sensor AT %IX0.1 : BOOL; it holds the text from %IX0.1 up to the
        /// colon.
        /// </summary>
        public readonly FreeTextLiteral PHYSICAL_ADDRESS_POINTER = new FreeTextLiteral("PHYSICAL_ADDRESS_POINTER", FreeTextOptions.AllowEof, ":");

        /// <summary>
        /// These keyword fields have no initializer; being readonly, they can only be set in the
        /// constructor, which does so with ToTerm.
        /// </summary>
        public readonly KeyTerm PUBLIC;
        public readonly KeyTerm PRIVATE;
        public readonly KeyTerm PROTECTED;
        public readonly KeyTerm INTERNAL;
        public readonly KeyTerm ABSTRACT;
        public readonly KeyTerm FINAL;
        public readonly NonTerminal Extending = new NonTerminal("Extending", typeof(AstExtending));
        public readonly NonTerminal Implementing = new NonTerminal("Implementing");
        public readonly NonTerminal BlockExtensions = new NonTerminal("BlockExtensions");
        public readonly NonTerminal ListOfIdentifiers = new NonTerminal("ListOfIdentifiers");
        public readonly KeyTerm EXTENDS;
        public readonly KeyTerm IMPLEMENTS;

        public readonly NonTerminal BLOCK_ACCESS_MODIFIER = new NonTerminal("BLOCK_ACCESS_MODIFIER");
        public readonly NonTerminal METHOD_ACCESS_MODIFIER = new NonTerminal("METHOD_ACCESS_MODIFIER");
        public readonly NonTerminal SECTION_ACCESS_MODIFIER = new NonTerminal("SECTION_ACCESS_MODIFIER");
        public readonly NonTerminal DERIVABILITY_MODIFIER = new NonTerminal("DERIVABILITY_MODIFIER");
        public readonly NonTerminal FORCED_DERIVABILITY_MODIFIER = new NonTerminal("FORCED_DERIVABILITY_MODIFIER");

        public readonly KeyTerm BOOL = new KeyTerm("BOOL", "BOOL");
        public readonly KeyTerm BYTE = new KeyTerm("BYTE", "BYTE");
        public readonly KeyTerm WORD = new KeyTerm("WORD", "WORD");
        public readonly KeyTerm DWORD = new KeyTerm("DWORD", "DWORD");
        public readonly KeyTerm LWORD = new KeyTerm("LWORD", "LWORD");
        public readonly KeyTerm SINT = new KeyTerm("SINT", "SINT");
        public readonly KeyTerm USINT = new KeyTerm("USINT", "USINT");
        public readonly KeyTerm INT = new KeyTerm("INT", "INT");
        public readonly KeyTerm UINT = new KeyTerm("UINT", "UINT");
        public readonly KeyTerm DINT = new KeyTerm("DINT", "DINT");
        public readonly KeyTerm UDINT = new KeyTerm("UDINT", "UDINT");
        public readonly KeyTerm LINT = new KeyTerm("LINT", "LINT");
        public readonly KeyTerm ULINT = new KeyTerm("ULINT", "ULINT");
        public readonly KeyTerm REAL = new KeyTerm("REAL", "REAL");
        public readonly KeyTerm LREAL = new KeyTerm("LREAL", "LREAL");
        public readonly KeyTerm DATE = new KeyTerm("DATE", "DATE");
        public readonly KeyTerm TIME = new KeyTerm("TIME", "TIME");
        public readonly KeyTerm LTIME = new KeyTerm("LTIME", "LTIME");
        public readonly KeyTerm REFERENCE = new KeyTerm("REFERENCE", "REFERENCE");
        public readonly KeyTerm POINTER = new KeyTerm("POINTER", "POINTER");
        public readonly KeyTerm TO = new KeyTerm("TO", "TO");
        public readonly KeyTerm OF = new KeyTerm("OF", "OF");
        /// <summary>
        /// STRING and WSTRING are nonterminals rather than keywords because they take an optional
        /// size.
        /// </summary>
        public readonly NonTerminal STRING = new NonTerminal("STRING");
        public readonly NonTerminal WSTRING = new NonTerminal("WSTRING");
        public readonly NonTerminal TIME_OF_DAY = new NonTerminal("TIME_OF_DAY");
        public readonly NonTerminal DATE_AND_TIME = new NonTerminal("DATE_AND_TIME");
        public readonly NonTerminal REFERENCED = new NonTerminal("REFERENCED");
        public readonly NonTerminal POINTERED = new NonTerminal("POINTERED");
        public readonly NonTerminal STRING_SIZER = new NonTerminal("STRING_SIZER");
        /// <summary>
        /// Free text that ends at either ']' or ')' without consuming it, so STRING's closing term
        /// still matches; it covers sizes written as a name, such as STRING[MAX_LEN].
        /// </summary>
        public readonly FreeTextLiteral STRING_SIZER_IDENTIFIER = new FreeTextLiteral("STRING_SIZER_IDENTIFIER", FreeTextOptions.AllowEof, "]", ")");
        public readonly NumberLiteral STRING_SIZER_NUMBER_LITERAL = new NumberLiteral("STRING_SIZER_NUMBER_LITERAL", NumberOptions.AllowSign);

        public readonly NonTerminal ATTRIBUTE = new NonTerminal("ATTRIBUTE");
        public readonly NonTerminal CODESYS_ATTRIBUTE = new NonTerminal("CODESYS_ATTRIBUTE", typeof(AstCodeSysAttribute));
        public readonly IdentifierTerminal ClrAttributeType = new IdentifierTerminal("ClrAttributeType");
        public readonly NonTerminal ClrAttribute = new NonTerminal("ClrAttribute", typeof(AstClrAttribute));
        public readonly NonTerminal ClrReference = new NonTerminal("ClrReference");
        public readonly NonTerminal AddPropertyAttribute = new NonTerminal("AddPropertyAttribute", typeof(AstAddPropertyAttribute));
        public readonly NonTerminal AddedPropertyValue = new NonTerminal("AddedPropertyValue");
        public readonly NonTerminal ATTRIBUTES = new NonTerminal("ATTRIBUTES");
        public readonly NonTerminal BLOCK_ATTRIBUTES = new NonTerminal("BLOCK_ATTRIBUTES");
        public readonly NonTerminal METHOD_ATTRIBUTES = new NonTerminal("METHOD_ATTRIBUTES");
        public readonly NonTerminal VARIABLE_ATTRIBUTES = new NonTerminal("VARIABLE_ATTRIBUTES");
        public readonly NonTerminal ClrArgument = new NonTerminal("ClrArgument", typeof(AstClrAttributeArgument));
        public readonly NonTerminal ClrArguments = new NonTerminal("ClrArguments");
        /// <summary>
        /// Punctuation terminals set in the constructor; ToTerm returns the KeyTerm already
        /// registered for the same text, so each symbol maps to one terminal object.
        /// </summary>
        public readonly Terminal commentOpen;
        public readonly Terminal assign;
        public readonly Terminal apos;
        public readonly Terminal curlyOpen;
        public readonly Terminal curlyClose;
        public readonly Terminal colon;
        public readonly Terminal semiColon;
        public readonly Terminal dot;
        public readonly Terminal comma;
        public readonly Terminal squareOpen;
        public readonly Terminal squareClose;
        public readonly Terminal bracketOpen;
        public readonly Terminal bracketClose;
        public readonly Terminal fakedComment1;

        public readonly NonTerminal STRUCT_BLOCK = new NonTerminal("STRUCT_BLOCK", typeof(AstNodeSTRUCT));
        public readonly KeyTerm TYPE = new KeyTerm("TYPE", "TYPE");
        public readonly KeyTerm END_TYPE = new KeyTerm("END_TYPE", "END_TYPE");
        public readonly KeyTerm STRUCT = new KeyTerm("STRUCT", "STRUCT");
        public readonly KeyTerm END_STRUCT = new KeyTerm("END_STRUCT", "END_STRUCT");
        public readonly NonTerminal UNION_BLOCK = new NonTerminal("UNION_BLOCK", typeof(AstNodeUNION));
        public readonly KeyTerm UNION = new KeyTerm("UNION", "UNION");
        public readonly KeyTerm END_UNION = new KeyTerm("END_UNION", "END_UNION");
        public readonly NonTerminal ALIAS_BLOCK = new NonTerminal("ALIAS_BLOCK");
        public readonly NonTerminal PROGRAM_BLOCK = new NonTerminal("PROGRAM_BLOCK", typeof(AstNodePROGRAM));
        public readonly KeyTerm PROGRAM = new KeyTerm("PROGRAM", "PROGRAM");
        public readonly NonTerminal GVL_BLOCK = new NonTerminal("GVL_BLOCK", typeof(AstNodeGVL));
        public readonly NonTerminal VAR_GLOBAL = new NonTerminal("VAR_GLOBAL", typeof(AstVarSectionNode));
        public readonly NonTerminal ENUM_BLOCK = new NonTerminal("ENUM_BLOCK", typeof(AstNodeENUM));
        public readonly IdentifierTerminal ENUMERATOR_IDENTIFIER = new IdentifierTerminal("ENUMERATOR_IDENTIFIER");
        public readonly IdentifierTerminal ENUMERATOR_ITEM_IDENTIFIER = new IdentifierTerminal("ENUMERATOR_ITEM_IDENTIFIER", IdOptions.AllowsEscapes);
        public readonly NonTerminal ENUMERATOR_ITEM = new NonTerminal("ENUMERATOR_ITEM", typeof(AstEnumItem));
        public readonly NonTerminal ENUMERATOR_ITEMS = new NonTerminal("ENUM_KEY_VALUE_LIST");
        /// <summary>
        /// AllowSign permits negative enumerator values; AllowLetterAfter lets a letter follow the
        /// digits directly.
        /// </summary>
        public readonly NumberLiteral ENUMERATOR_VALUE = new NumberLiteral("ENUMERATOR_VALUE", NumberOptions.AllowSign | NumberOptions.AllowLetterAfter);
        public readonly NonTerminal ENUM_VALUE_MODIFIER = new NonTerminal("ENUM_VALUE_MODIFIER");

        public readonly NonTerminal DOCUMENTATION_BLOCK = new NonTerminal("DOCUMENTATION_BLOCK");
        public readonly NonTerminal DOCUMENTATION_MEMBER = new NonTerminal("DOCUMENTATION_MEMBER");
        public readonly NonTerminal DOCUMENTATION_BLOCK_CONTENT = new NonTerminal("DOCUMENTATION_BLOCK_CONTENT");
        public readonly NonTerminal DOCUMENTATION_MEMBER_CONTENT = new NonTerminal("DOCUMENTATION_MEMBER_CONTENT");
        /// <summary>
        /// The text between the braces of both DOCUMENTATION_BLOCK_CONTENT and
        /// DOCUMENTATION_MEMBER_CONTENT.
        /// </summary>
        public readonly DocumentationTerminal DOCUMENTATION_CONTENT = new DocumentationTerminal("DOCUMENTATION_CONTENT", "{", "}", "$", StringOptions.AllowsLineBreak | StringOptions.AllowsAllEscapes | StringOptions.AllowsDoubledQuote);

        public readonly NonTerminal PROPERTY_DECLARATION = new NonTerminal("PROPERTY_DECLARATION", typeof(AstPropertyDeclaration));
        public readonly KeyTerm PROPERTY = new KeyTerm("PROPERTY", "PROPERTY");

        /// <summary>
        /// Creates the terms that field initializers do not, then assigns the rules and sets the
        /// root; no input is parsed here, that starts only once Irony compiles this grammar into
        /// LanguageData.
        /// </summary>
        public DeclarationGrammar()
        {
            #region operators
            bracketOpen = ToTerm("(");
            bracketClose = ToTerm(")");
            curlyOpen = ToTerm("{");
            curlyClose = ToTerm("}");
            commentOpen = ToTerm("(*");
            squareOpen = ToTerm("[");
            squareClose = ToTerm("]");
            colon = ToTerm(":");
            semiColon = ToTerm(";");
            dot = ToTerm(".");
            comma = ToTerm(",");
            apos = ToTerm("\'");
            // ':=' is its own term, so the scanner reads the assignment in x : INT := 1; as one
            // token, separate from the colon before the type.
            assign = ToTerm(":=");
            #endregion

            #region keywords
            // Only KeyTerms built in field initializers need this step, since ToTerm registers its
            // own terms. KeyTerms.Add throws on a duplicate key, so these calls must come before
            // any ToTerm with the same text.
            KeyTerms.Add(CONSTANT.Text, CONSTANT);
            KeyTerms.Add(PERSISTENT.Text, PERSISTENT);
            KeyTerms.Add(RETAIN.Text, RETAIN);

            KeyTerms.Add(ARRAY.Text, ARRAY);

            KeyTerms.Add(TYPE.Text, TYPE);
            KeyTerms.Add(END_TYPE.Text, END_TYPE);

            KeyTerms.Add(STRUCT.Text, STRUCT);
            KeyTerms.Add(END_STRUCT.Text, END_STRUCT);

            KeyTerms.Add(PROGRAM.Text, PROGRAM);

            KeyTerms.Add(BOOL.Text, BOOL);
            KeyTerms.Add(BYTE.Text, BYTE);
            KeyTerms.Add(WORD.Text, WORD);
            KeyTerms.Add(DWORD.Text, DWORD);
            KeyTerms.Add(LWORD.Text, LWORD);
            KeyTerms.Add(SINT.Text, SINT);
            KeyTerms.Add(USINT.Text, USINT);
            KeyTerms.Add(INT.Text, INT);
            KeyTerms.Add(UINT.Text, UINT);
            KeyTerms.Add(DINT.Text, DINT);
            KeyTerms.Add(UDINT.Text, UDINT);
            KeyTerms.Add(LINT.Text, LINT);
            KeyTerms.Add(ULINT.Text, ULINT);
            KeyTerms.Add(REAL.Text, REAL);
            KeyTerms.Add(LREAL.Text, LREAL);

            KeyTerms.Add(DATE.Text, DATE);
            KeyTerms.Add(TIME.Text, TIME);
            KeyTerms.Add(LTIME.Text, LTIME);

            KeyTerms.Add(REFERENCE.Text, REFERENCE);
            KeyTerms.Add(POINTER.Text, POINTER);
            KeyTerms.Add(TO.Text, TO);
            KeyTerms.Add(OF.Text, OF);
            #endregion

            #region documentation
            // An optional '{' content '}' before a unit; the Empty branch lets units without
            // documentation parse.
            DOCUMENTATION_BLOCK_CONTENT.Rule = curlyOpen + DOCUMENTATION_CONTENT + curlyClose;
            DOCUMENTATION_BLOCK.Rule = DOCUMENTATION_BLOCK_CONTENT | Empty;

            // Same shape as the unit form, but VAR_DECLARATION puts it before each variable.
            DOCUMENTATION_MEMBER_CONTENT.Rule = curlyOpen + DOCUMENTATION_CONTENT + curlyClose;
            DOCUMENTATION_MEMBER.Rule = DOCUMENTATION_MEMBER_CONTENT | Empty;
            #endregion

            #region modifiers
            PUBLIC = ToTerm("PUBLIC");
            PROTECTED = ToTerm("PROTECTED");
            PRIVATE = ToTerm("PRIVATE");
            INTERNAL = ToTerm("INTERNAL");

            FINAL = ToTerm("FINAL");
            ABSTRACT = ToTerm("ABSTRACT");
            EXTENDS = ToTerm("EXTENDS");
            // Optional single base, as in EXTENDS Lib.FB_Base, or nothing.
            Extending.Rule = (EXTENDS + QUALIFIED_IDENTIFIER) | Empty;

            IMPLEMENTS = ToTerm("IMPLEMENTS");
            // PlusList needs at least one item, comma separated, e.g. IMPLEMENTS I_A, Lib.I_B.
            ListOfIdentifiers.Rule = MakeListRule(ListOfIdentifiers, comma, QUALIFIED_IDENTIFIER, TermListOptions.PlusList);
            Implementing.Rule = (IMPLEMENTS + ListOfIdentifiers) | Empty;
            END_VAR = ToTerm("END_VAR");

            // Accepts at most one access modifier, or none.
            SECTION_ACCESS_MODIFIER.Rule = Empty | PUBLIC | PROTECTED | PRIVATE | INTERNAL;
            // At most one of FINAL or ABSTRACT, or neither.
            DERIVABILITY_MODIFIER.Rule = Empty | FINAL | ABSTRACT;
            // Same alternatives as TYPE_IDENTIFIER minus the POINTER TO form; PROPERTY_DECLARATION
            // uses it after its colon.
            RETURN_TYPE.Rule = REFERENCED | (BUILT_IN_OR_QUALIFIED | ARRAY_DECLARATION);
            BLOCK_ACCESS_MODIFIER.Rule = Empty | PUBLIC | PROTECTED | PRIVATE | INTERNAL;

            // Matches only empty input, so it adds an empty child at a fixed position in FB,
            // STRUCT_BLOCK, ALIAS_BLOCK and PROPERTY_DECLARATION without consuming a token.
            FORCED_DERIVABILITY_MODIFIER.Rule = Empty;
            #endregion

            #region
            // Both the long keyword and its short form TOD are accepted.
            TIME_OF_DAY.Rule = ToTerm("TIME_OF_DAY") | ToTerm("TOD"); ;

            // Optional AT clause, placed between the variable names and the colon.
            PHYSICAL_ADDRESS.Rule = Empty | (AT + PHYSICAL_ADDRESS_POINTER);

            // ARRAY_DECLARATION ends in TYPE_IDENTIFIER again, so an array of arrays parses as
            // nested ARRAY_DECLARATION nodes, while REFERENCE TO and POINTER TO accept only a
            // built-in or dotted name.
            TYPE_IDENTIFIER.Rule = (REFERENCED | POINTERED) | (BUILT_IN_OR_QUALIFIED | ARRAY_DECLARATION);

            TYPE_INITIALIZER.Rule =
                (bracketOpen + TypeInitializerTextLiteral) | // eg. FB_Instance := (someInput := TRUE); when type is function block
                (bracketOpen + bracketClose); // eg. FB_Instance : FB_CallMe(); when type is function block
            #endregion
            #region VAR
            // Every section kind shares the shape that Var builds and differs only in its opening
            // keyword.
            VAR.Rule = Var("VAR");
            VAR_INPUT.Rule = Var("VAR_INPUT");
            VAR_OUTPUT.Rule = Var("VAR_OUTPUT");
            VAR_IN_OUT.Rule = Var("VAR_IN_OUT");
            VAR_STAT.Rule = Var("VAR_STAT");
            VAR_TEMP.Rule = Var("VAR_TEMP");
            VAR_INST.Rule = Var("VAR_INST");
            VAR_GLOBAL.Rule = Var("VAR_GLOBAL");
            #endregion
            #region BUILTIN
            // STRING, WSTRING, DATE_AND_TIME and TIME_OF_DAY are nonterminals because they allow a
            // size or a second spelling; the others are single keywords.
            BUILT_IN_TYPE.Rule =
                BOOL | BYTE | WORD | DWORD | LWORD |
                SINT | USINT | INT | UINT | DINT | UDINT | LINT | ULINT |
                REAL | LREAL | STRING | WSTRING | DATE | DATE_AND_TIME | TIME | LTIME | TIME_OF_DAY;
            // A type name is either a built-in keyword or a dotted user name.
            BUILT_IN_OR_QUALIFIED.Rule = BUILT_IN_TYPE | QUALIFIED_IDENTIFIER;
            // One or more IDENTIFIER tokens joined by '.'; Lib.Types.ST_Data has three parts.
            QUALIFIED_IDENTIFIER.Rule = MakePlusRule(QUALIFIED_IDENTIFIER, dot, IDENTIFIER);
            DATE_AND_TIME.Rule = ToTerm("DATE_AND_TIME") | ToTerm("DT");
            #endregion

            #region STRING
            // Optional length in square or round brackets, as in STRING[80] or STRING(80); a bare
            // STRING takes the Empty branch.
            STRING.Rule = ToTerm("STRING") + (
                (
                    ((ToTerm("[") | ToTerm("(")) + STRING_SIZER) + (ToTerm("]") | ToTerm(")"))
                ) | Empty
            );

            WSTRING.Rule = ToTerm("WSTRING") + (
                (
                    ((ToTerm("[") | ToTerm("(")) + STRING_SIZER) + (ToTerm("]") | ToTerm(")"))
                ) | Empty
            );

            #endregion
            #region arrays
            // A size is either a number or free text naming it.
            STRING_SIZER.Rule = STRING_SIZER_IDENTIFIER | STRING_SIZER_NUMBER_LITERAL;
            // A bound may be a signed number or a name such as Lib.MAX_IDX, which is kept as a
            // name and not evaluated here.
            ARRAY_START_INDEX.Rule = ARRAY_START_INDEX_NUMBER_LITERAL | BUILT_IN_OR_QUALIFIED;
            ARRAY_END_INDEX.Rule = ARRAY_END_INDEX_NUMBER_LITERAL | BUILT_IN_OR_QUALIFIED;
            // One dimension: lower bound, '..', upper bound.
            ARRAY_SIZE_DECLARATION.Rule = ARRAY_START_INDEX + ToTerm("..") + ARRAY_END_INDEX;
            // MakeStarRule allows zero or more comma-separated dimensions, so empty brackets also
            // match; two dimensions give two ARRAY_SIZE_DECLARATION children.
            ARRAY_RANKINGS.Rule = MakeStarRule(ARRAY_RANKINGS, comma, ARRAY_SIZE_DECLARATION);
            ARRAY_MULTIDIM_SIZE_DECLARATION.Rule = squareOpen + ARRAY_RANKINGS + squareClose;
            // A full array type: ARRAY, the bracketed dimensions, OF, then the element type.
            ARRAY_DECLARATION.Rule = ARRAY + ARRAY_MULTIDIM_SIZE_DECLARATION + OF + TYPE_IDENTIFIER;
            #endregion

            #region pointers
            // The target is limited to BUILT_IN_OR_QUALIFIED, so a reference or pointer to an
            // array type does not match.
            REFERENCED.Rule = REFERENCE + TO + BUILT_IN_OR_QUALIFIED;
            POINTERED.Rule = POINTER + TO + BUILT_IN_OR_QUALIFIED;

            #endregion

            #region variables
            // CONSTANT is optional and must come before RETAIN or PERSISTENT, as in VAR CONSTANT
            // RETAIN.
            VAR_DECLARATION_GROUP_PROPERTIES.Rule =
                (Empty | CONSTANT) + RETAIN_PERSISTENT;
            // None, either one, or both in either order; RETAIN PERSISTENT and PERSISTENT RETAIN
            // both match, the same keyword twice does not.
            RETAIN_PERSISTENT.Rule =
                Empty |
                (RETAIN | PERSISTENT) |
                ((RETAIN + PERSISTENT) | (PERSISTENT + RETAIN));

            // One or more comma-separated names, so a, b, c : INT; declares three variables of one
            // type.
            CommaSeparatedIdentifiers.Rule = MakePlusRule(CommaSeparatedIdentifiers, comma, IDENTIFIER);

            // Parts in fixed order: optional documentation, attributes, names, optional AT
            // address, colon, type, optional bracketed type initializer, optional := value,
            // semicolon. For fbTimer : TON(PT := T#1S); the type is the name TON, the initializer
            // text is PT := T#1S with its ')' consumed, and VALUE_INITIALIZER takes Empty.
            VAR_DECLARATION.Rule =
                DOCUMENTATION_MEMBER +
                VARIABLE_ATTRIBUTES +
                CommaSeparatedIdentifiers +
                PHYSICAL_ADDRESS +
                colon +
                TYPE_IDENTIFIER +
                (
                    Empty |
                    TYPE_INITIALIZER
                ) +
                VALUE_INITIALIZER +
                semiColon;
            // The := is required before InitValue, whose free text then runs up to the semicolon.
            VALUE_INITIALIZER.Rule = (assign + InitValue) | Empty;

            // A section needs at least one declaration, so VAR directly followed by END_VAR does
            // not match.
            VAR_DECLARATION_LIST.Rule = MakePlusRule(VAR_DECLARATION_LIST, VAR_DECLARATION);

            // Sections follow one another with no delimiter, and at least one is required.
            VAR_DECLARATION_SECTION.Rule = MakePlusRule(VAR_DECLARATION_SECTION, null, VAR_DECLARATION_GROUP);

            // Any section kind may appear in any unit that uses VAR_DECLARATION_SECTION; the
            // grammar does not tie, for example, VAR_GLOBAL to GVL_BLOCK.
            VAR_DECLARATION_GROUP.Rule =
                VAR | VAR_INPUT | VAR_OUTPUT | VAR_IN_OUT | VAR_STAT | VAR_TEMP | VAR_INST | VAR_GLOBAL;
            #endregion

            // Rules hold nonterminals by object reference, so the unit rules below can use
            // BLOCK_ATTRIBUTES, UNIT_MANIFEST and similar nonterminals whose Rule is assigned
            // outside this constructor.
            AttributeRules();
            ManifestRules();
            CommentTerminals();

            #region Function Block
            // Optional EXTENDS followed by optional IMPLEMENTS, in that order; either or both may
            // be absent.
            BlockExtensions.Rule = Extending + Implementing;
            // No closing keyword follows; the rule ends with the variable sections, of which at
            // least one is needed, as in FUNCTION_BLOCK PUBLIC FINAL FB_Motor EXTENDS FB_Base
            // VAR_INPUT x : BOOL; END_VAR.
            FB.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                FUNCTION_BLOCK +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                BlockExtensions +
                VAR_DECLARATION_SECTION;
            #endregion

            EnumRules();

            #region Expandables
            // E.g. TYPE ST_Point : STRUCT x : REAL; y : REAL; END_STRUCT END_TYPE; BlockExtensions
            // lets a struct carry EXTENDS and IMPLEMENTS, and it needs at least one member.
            STRUCT_BLOCK.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                TYPE +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                BlockExtensions + colon + STRUCT + VAR_DECLARATION_LIST + END_STRUCT + END_TYPE;
            // Shares its prefix with STRUCT_BLOCK up to the colon; the next token decides, STRUCT
            // for a struct and a type name for an alias. The target is only a built-in or dotted
            // name, and both semicolons are optional, so TYPE T_Id : DINT END_TYPE and TYPE T_Id :
            // DINT; END_TYPE; both match.
            ALIAS_BLOCK.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                TYPE +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                BlockExtensions +
                colon +
                BUILT_IN_OR_QUALIFIED +
                (semiColon | Empty) +
                END_TYPE + (semiColon | Empty);

            UnionRules();

            // Unlike FB, takes no derivability modifiers and no EXTENDS or IMPLEMENTS.
            PROGRAM_BLOCK.Rule =
                  UNIT_MANIFEST +
                  DOCUMENTATION_BLOCK +
                  BLOCK_ATTRIBUTES +
                  PROGRAM +
                  BLOCK_ACCESS_MODIFIER +
                  IDENTIFIER +
                  VAR_DECLARATION_SECTION;
            // Has no opening keyword: after the optional manifest, documentation and attributes,
            // the first section keyword begins the unit.
            GVL_BLOCK.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                VAR_DECLARATION_SECTION;

            MethodRules();

            // Takes no BLOCK_ATTRIBUTES and no variable sections. Since + binds tighter than |,
            // the type part reads as (colon + RETURN_TYPE) | Empty, so PROPERTY PUBLIC Speed and
            // PROPERTY PUBLIC Speed : LREAL; both match.
            PROPERTY_DECLARATION.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                PROPERTY +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                (colon + RETURN_TYPE | Empty) +
                (semiColon | Empty);
            #endregion

            #region Root
            // Several alternatives start with the same optional UNIT_MANIFEST, DOCUMENTATION_BLOCK
            // and BLOCK_ATTRIBUTES, so the keyword after them picks the kind of unit.
            BLOCK.Rule = FB | PROGRAM_BLOCK | GVL_BLOCK | ENUM_BLOCK | STRUCT_BLOCK | UNION_BLOCK | ALIAS_BLOCK | METHOD_DECLARATION | PROPERTY_DECLARATION;
            // Irony expects the whole input to reduce to this root.
            this.Root = BLOCK;
            #endregion

            // CreateAst makes Irony build nodes of the types given to the NonTerminal constructors
            // above. SupportsBigInt lets number literals exceed the long range, as ULINT
            // values such as 18446744073709551615 do.
            LanguageFlags = LanguageFlags.CreateAst | LanguageFlags.SupportsBigInt;
        }

        /// <summary>
        /// Shared shape of a variable section: opening keyword, optional access modifier, optional
        /// CONSTANT, RETAIN or PERSISTENT, one or more declarations, END_VAR; e.g. VAR_INPUT
        /// PROTECTED CONSTANT x : INT := 1; END_VAR. ToTerm(name) registers the opening keyword as
        /// it builds the rule.
        /// </summary>
        private BnfExpression Var(string name)
        {
            return ToTerm(name) +
                   SECTION_ACCESS_MODIFIER +
                   VAR_DECLARATION_GROUP_PROPERTIES +
                   VAR_DECLARATION_LIST +
                   END_VAR;
        }

        /// <summary>
        /// Creates AST nodes for the parse tree from the node types given to the NonTerminals,
        /// using a new DefaultAstContext made from the language data and this tree on each call.
        /// </summary>
        public override void BuildAst(LanguageData language, ParseTree parseTree)
        {
            new AstBuilder(new DefaultAstContext(language, parseTree)).BuildAst(parseTree);
        }
        /// <summary>
        /// Creates the grammar on first read and returns that same object afterwards, so callers
        /// share one set of terminals and rules.
        /// </summary>
        public static DeclarationGrammar Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DeclarationGrammar();
                }
                return instance;
            }
        }
    }
}
