using Irony.Ast;
using Irony.Parsing;

namespace Vortex.Compiler.Parser
{
    /// <summary>
    /// Context of one AST build. Terms without a node type of their own get a plain AstNodeBase.
    /// </summary>
    public class DefaultAstContext : AstContext
    {
        public DefaultAstContext(LanguageData language, ParseTree parseTree) : base(language)
        {
            ParseTree = parseTree;
            DefaultNodeType = typeof(AstNodeBase);
            DefaultLiteralNodeType = typeof(AstNodeBase);
            DefaultIdentifierNodeType = typeof(AstNodeBase);
        }

        public ParseTree ParseTree { get; private set; }
    }
}
