using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace vortex.compiler
{
    /// <summary>
    /// Text to syntax, as the builders write their attributes.
    /// </summary>
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args) => string.Format(format, args);

        public static NameSyntax ToNameSyntax(this string name) => SyntaxFactory.ParseName(name);

        /// <summary>
        /// One attribute list per "Name(arguments)]" in the text; the record separators that end
        /// the arguments are dropped. Empty text gives none.
        /// </summary>
        public static IEnumerable<AttributeListSyntax> GetAttributeList(this string attributes) =>
            attributes.Replace(((char)30).ToString(), string.Empty)
                .Split(']')
                .Where(a => a.Trim().Length > 0)
                .SelectMany(a => SyntaxFactory.ParseCompilationUnit($"[{a.Trim()}] class _ {{ }}").Members[0].AttributeLists);
    }
}
