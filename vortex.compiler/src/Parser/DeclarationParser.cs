using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;

namespace Vortex.Compiler.Parser
{
    /// <summary>
    /// Parses declaration text with the declaration grammar. The Irony parser is built once and
    /// shared.
    /// </summary>
    public class DeclarationParser
    {
        private static Irony.Parsing.Parser parser;

        private static Irony.Parsing.Parser Parser
        {
            get
            {
                if (parser == null)
                {
                    parser = new Irony.Parsing.Parser(new LanguageData(DeclarationGrammar.Instance));
                }
                return parser;
            }
        }

        /// <summary>
        /// The tree is tagged with the owner, so its nodes find their type and project.
        /// </summary>
        public ParseTree Parse(string source, string fileName, VComplexType owner)
        {
            lock (Parser)
            {
                var tree = Parser.Parse(source ?? string.Empty, fileName);
                tree.Tag = owner;
                return tree;
            }
        }
    }
}
