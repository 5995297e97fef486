using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// One VAR_* ... END_VAR section; AstVarDeclarationGroup reads its parts.
    /// </summary>
    public class AstVarSectionNode : AstNodeBase
    {
    }
}
