/*
 * Turns a parsed PLC block into a Roslyn class declaration whose members carry documentation
 * comments. The static entry point creates a builder for one block node and asks the base class to
 * produce the class. The private helpers map declared variables to fields, falling back to
 * System.Object when a type cannot be resolved, and pass method and property documentation to
 * Append. They also format summary text into triple-slash comment lines with parameter and returns
 * markers. Each builder instance is tied to the one block node given to its constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Text;
using System.Linq;
using vortex.compiler.Parser.Ast;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Coding
{
    public partial class PlcDocumentationBuilder : BuilderCSharpBase
    {
        public const string DocumentationPrefix = "PlcDocu";
        #region Props
        private IList<MethodDeclarationSyntax> _xtraMethodDeclarationSyntaxes = new List<MethodDeclarationSyntax>();
        #endregion
        private PlcDocumentationBuilder(AstConstructibleBlockNode astConstructibleBlockNode) : base(astConstructibleBlockNode)
        {
        }

        #region CommentEmbeddings

        private string EmbedInCommentClosingTags(string input)
        {
            // Lines are split only on the platform newline, so text with a different line ending
            // stays one line. Empty pieces are dropped here, and whitespace-only pieces are
            // dropped below.
            string[] inputStrings = input.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            var stringBuilder = new StringBuilder();
            // The leading newline puts the first /// line on its own line after whatever the
            // caller has already written. For input made of NewLine followed by one tag, the empty
            // first piece is dropped and the output is a newline plus a single /// line.
            stringBuilder.AppendLine();
            foreach (var trimmedElem in inputStrings.Where(x => x.Trim() != string.Empty))
            {
                stringBuilder.Append($"/// {trimmedElem}{Environment.NewLine}");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes the summary lines, closes the summary, then emits one HTML-comment line per
        /// parameter tuple carrying tag, default value, type, name and description, and finally a
        /// returns line built from xprops. A null summary yields an empty string, so no parameter
        /// or returns lines are produced either. The opening summary tag is not written here.
        /// </summary>
        private string EmbedInCommentOpeningWithSindingClosingTags(string summary, IEnumerable<(string tag, string name, string defaultValue, string description, string type)> openingProps,
            (string type, string description) xprops)
        {
            if (summary is null)
            {
                return string.Empty;
            }

            string[] closingStrings = summary.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            foreach (var trimmedElemss in closingStrings.Where(x => x.Trim() != string.Empty))
            {
                stringBuilder.Append($"/// {trimmedElemss}{Environment.NewLine}");
            }

            // No newline follows this tag; each later helper call starts with its own newline, so
            // every entry lands on a separate line.
            stringBuilder.Append("/// </summary>");
            foreach (var openProps in openingProps)
            {
                stringBuilder.Append(EmbedInCommentClosingTags($"{Environment.NewLine}<!--{openProps.tag} defaultVal=\"{openProps.defaultValue}\" type=\"{openProps.type}\" name=\"{openProps.name}\" desc=\"{openProps.description}\" -->"));
            }

            stringBuilder.Append(EmbedInCommentClosingTags($"{Environment.NewLine}<returns><!--Returns-- type=\"{xprops.type}\" desc=\"{xprops.description}\" -->"));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same layout as the variant above without parameter lines: summary lines, the summary
        /// closing tag, then the returns marker. A null summary gives an empty string.
        /// </summary>
        private string EmbedInCommentWithClosingTags(string summary, (string type, string description) xprops)
        {
            if (summary is null)
            {
                return string.Empty;
            }

            string[] closingStrings = summary.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            foreach (var trimmedElemss in closingStrings.Where(x => x.Trim() != string.Empty))
            {
                stringBuilder.Append($"/// {trimmedElemss}{Environment.NewLine}");
            }

            stringBuilder.Append("/// </summary>");
            stringBuilder.Append(EmbedInCommentClosingTags($"{Environment.NewLine}<returns><!--Returns-- type=\"{xprops.type}\" desc=\"{xprops.description}\" -->"));
            return stringBuilder.ToString();
        }
        #endregion

        #region Methods
        private void VisitAndConvertToMethodCommentsVisibles()
        {
            // Each documented method of the block's type is built into a declaration and handed to
            // Append in the order the type lists them.
            foreach (var astMethodDeclarationn in AstConstructible.GetVType().AstMethodsDocumentation)
            {
                Append(BuildMethodDeclarationSynthax(astMethodDeclarationn));
            }
        }

        /// <summary>
        /// Builds a qualified type name: with DefaultNamespace "Lib" and PlcTypeName "Motor" it
        /// returns "Lib.Motor", while a null or empty namespace returns the bare PlcTypeName.
        /// </summary>
        private string EmbedInComment(AstVarDeclaration syntax)
        {
            if (!string.IsNullOrEmpty(syntax.VarType.DefaultNamespace))
            {
                return $"{syntax.VarType.DefaultNamespace}.{syntax.VarType.PlcTypeName}";
            }

            return syntax.VarType.PlcTypeName;
        }

        private FieldDeclarationSyntax BuildFieldDeclarationSyntax(AstVarDeclaration astVarDeclaration)
        {
            // A type counts as known only when the declaration resolves a type and its Knowable
            // value equals the default; a missing type leaves isKnown false.
            var isKnown = false;
            if (astVarDeclaration.GetVType() != null)
            {
                isKnown = astVarDeclaration.GetVType().Knowable == default;
            }

            string requiredString;
            // Missing or unknown types map to System.Object. Plain types use the array element
            // type or PlainerTypeName, and composed types use the namespace-qualified name.
            if (astVarDeclaration.VarType is null || !isKnown)
            {
                requiredString = "System.Object";
            }
            else if (!astVarDeclaration.VarType.IsComposed)
            {
                requiredString = astVarDeclaration.IsArray
                    ? astVarDeclaration.Array.GetBaseType()
                    : astVarDeclaration.VarType.PlainerTypeName;
            }
            else
            {
                requiredString = EmbedInComment(astVarDeclaration);
                if (requiredString is null)
                {
                    // EmbedInComment returns null only when the namespace is empty and PlcTypeName
                    // is null; an empty string is used instead.
                    requiredString = "";
                }
            }

            SyntaxToken modifier;
            // Fields typed System.Object get the public modifier, including a plain type whose
            // name is literally System.Object. All other fields take the keyword kind chosen by
            // GetCorrespondingValueSyntaxKind for the declaration.
            if (requiredString == "System.Object")
            {
                modifier = SyntaxFactory.Token(SyntaxKind.PublicKeyword);
            }
            else
            {
                modifier = SyntaxFactory.Token(GetCorrespondingValueSyntaxKind(astVarDeclaration));
            }

            var returnType = SyntaxFactory.ParseTypeName(requiredString);
            VariableDeclaratorSyntax privateFieldVariableDeclarator = SyntaxFactory.VariableDeclarator(SyntaxFactory.Identifier(astVarDeclaration.Identifier));
            // Each field holds exactly one declarator, named by the PLC identifier.
            FieldDeclarationSyntax fieldDeclarationSyntax = SyntaxFactory.FieldDeclaration(SyntaxFactory.VariableDeclaration(returnType, SyntaxFactory.SeparatedList(new VariableDeclaratorSyntax[] { privateFieldVariableDeclarator })));
            return fieldDeclarationSyntax.AddModifiers(modifier);
        }

        private void ConvertVariablesSection()
        {
            // Any exception thrown while walking the sections is swallowed. Fields already added
            // to Members remain, and the rest of the variables are skipped.
            try
            {
                // A missing block or variable section leaves Members unchanged.
                var declarationGroups = AstConstructible is null || AstConstructible.VarDeclarationSection is null
                   ? null : AstConstructible.VarDeclarationSection.VarDeclarationGroups;
                if (declarationGroups is null)
                {
                    return;
                }

                foreach (var variablesGroup in declarationGroups)
                {
                    var variablesLists = variablesGroup.VarDeclarationList;
                    foreach (var variableList in variablesLists)
                    {
                        var variables = variableList.VarDeclarations;
                        foreach (var variable in variables)
                        {
                            // Variables marked with the hide attribute produce no field at all.
                            if (!variable.HasHideAttribute)
                            {
                                // The documentation comment is attached as leading trivia, so it
                                // is emitted directly above the field.
                                Members = Members.Add(BuildFieldDeclarationSyntax(variable).WithLeadingTrivia(SyntaxFactory.Comment(SyntaxHelpers.ConvertToDocumentationComment(variable.DocumentationComment, variable))));
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        private void VisitAndConvertToPropertyCommentsVisibles()
        {
            // Mirrors the method pass: each documented property of the block's type is built and
            // passed to Append.
            foreach (var astMethodDeclarationn in AstConstructible.GetVType().AstPropertiesDocumentation)
            {
                Append(BuildPropertyDeclarationSyntax(astMethodDeclarationn));
            }
        }

        /// <summary>
        /// Matching ignores case, so "BOOL" and "Bool" both give BoolKeyword. Any name other than
        /// bool, string, int or double falls back to PublicKeyword.
        /// </summary>
        private SyntaxKind GetSyntaxKindFromDataType(string v)
        {
            if (v.ToLower() == "bool")
            {
                return SyntaxKind.BoolKeyword;
            }

            if (v.ToLower() == "string")
            {
                return SyntaxKind.StringKeyword;
            }

            if (v.ToLower() == "int")
            {
                return SyntaxKind.IntKeyword;
            }

            if (v.ToLower() == "double")
            {
                return SyntaxKind.DoubleKeyword;
            }

            return SyntaxKind.PublicKeyword;
        }
        #endregion

        #region GetPlcDocumentationClass

        /// <summary>
        /// Builds the documentation class of a PLC block.
        /// </summary>
        public static ClassDeclarationSyntax GetPlcDocumentationClass(AstConstructibleBlockNode node)
        {
            // The constructor is private, so this method is how outside code obtains a builder.
            // Each call uses a fresh instance for one node.
            var visitor = new PlcDocumentationBuilder(node);
            var classDeclarationSyntax = visitor.AstClassSynthaxFromAstParserNode(node.GetVType());
            return classDeclarationSyntax;
        }
        #endregion
    }
}
