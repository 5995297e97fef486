using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// Short forms of SyntaxFactory calls the builders repeat.
    /// </summary>
    public static class SyntaxFactoryAppendix
    {
        /// <summary>
        /// Prefix of the readonly field that holds a constant in the plain class.
        /// </summary>
        public const string PlainerPrefix = "_p";

        /// <summary>
        /// "return identifier;"
        /// </summary>
        public static ReturnStatementSyntax ReturnStatement(string identifier) =>
            SyntaxFactory.ReturnStatement(SyntaxFactory.IdentifierName(identifier));
    }
}
