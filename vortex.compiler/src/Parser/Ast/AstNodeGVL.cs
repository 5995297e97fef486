/*
 * Declares AstNodeGVL, a constructible block node whose PreCodeMe override does nothing.
 */
using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public class AstNodeGVL : AstConstructibleBlockNode
    {
        protected override void PreCodeMe(object param)
        {
        }
    }
}
