using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace vortex.compiler
{
    /// <summary>
    /// Builds syntax from names and C# text.
    /// </summary>
    public static class SyntaxApi
    {
        /// <summary>
        /// "[name(argument)]", the argument parsed from its C# text.
        /// </summary>
        public static AttributeListSyntax AttributeList(NameSyntax name, string argument) =>
            SyntaxFactory.AttributeList(SyntaxFactory.SingletonSeparatedList(
                SyntaxFactory.Attribute(name, SyntaxFactory.AttributeArgumentList(SyntaxFactory.SingletonSeparatedList(
                    SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression(argument)))))));
    }
}
