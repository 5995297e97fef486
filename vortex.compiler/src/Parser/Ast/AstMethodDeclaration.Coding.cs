/*
 * Codes a method by passing it to its owning type's constructible definition.
 */
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstMethodDeclaration
    {
        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            type.GetConstructibleDefinition().CodeMethod(this);
        }
    }
}
