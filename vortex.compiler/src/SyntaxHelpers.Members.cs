using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler
{
    public static partial class SyntaxHelpers
    {
        /// <summary>
        /// "public T Name { get; set; }" for each added property the block's bases do not already
        /// declare.
        /// </summary>
        public static IEnumerable<MemberDeclarationSyntax> CreateAddedOnlinerProperties(AstConstructibleBlockNode block)
        {
            var properties = new List<MemberDeclarationSyntax>();

            if (block.AddPropertyAttributes == null)
            {
                return properties;
            }

            foreach (var item in block.AddPropertyAttributes)
            {
                if (AddedAttributeMemberExists(block.GetVType().AstNode.VTypeExtended, item, false))
                {
                    continue;
                }

                properties.Add(PublicPropertyFactory(item));
            }

            return properties;
        }

        /// <summary>
        /// The text without comment marks and quotes around it, trimmed: "(* Speed *)" gives
        /// "Speed". Null gives an empty string.
        /// </summary>
        public static string GetCleanString(object value)
        {
            var text = value?.ToString() ?? string.Empty;
            text = text.Replace("(*", string.Empty).Replace("*)", string.Empty).Replace("///", string.Empty);
            return text.Trim().Trim('\'', '"').Trim();
        }

        /// <summary>
        /// A member's comment as C# line comments, one per line of the text; empty when it has none.
        /// </summary>
        public static string CleanDocumentComment(string comment)
        {
            var text = GetCleanString(comment);
            if (text.Length == 0)
            {
                return string.Empty;
            }

            return string.Join("\n", text.Split('\n').Select(line => "/// " + line.Trim()));
        }

        /// <summary>
        /// "/// &lt;summary&gt;text&lt;/summary&gt;"; no summary when the text is empty.
        /// </summary>
        public static DocumentationCommentTriviaSyntax ConvertToDocumentationComment(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return SyntaxFactory.DocumentationCommentTrivia(SyntaxKind.SingleLineDocumentationCommentTrivia);
            }

            return SyntaxFactory.DocumentationComment(
                SyntaxFactory.XmlSummaryElement(SyntaxFactory.XmlText(text)),
                SyntaxFactory.XmlText(SyntaxFactory.XmlTextNewLine("\n", false)));
        }

        public static DocumentationCommentTriviaSyntax GetCoderShellDocumentationCommentTrivia(string documentationComment)
            => ConvertToDocumentationComment(GetCleanString(documentationComment));

        /// <summary>
        /// "public static class Project" that holds the project's connector.
        /// </summary>
        public static ClassDeclarationSyntax CreateStaticClass(VProject vProject)
            => SyntaxFactory.ClassDeclaration(vProject.ProjectName)
                .WithModifiers(SyntaxFactory.TokenList(
                    SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                    SyntaxFactory.Token(SyntaxKind.StaticKeyword)));
    }
}
