/*
 * Codes an enumeration by adding each of its items, in source order, as a member through
 * TypeDeclarationTrees cast to the enum coder shell.
 */
using vortex.compiler.Coding;
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstNodeENUM
    {
        protected override ICoderShell CreateCoderShell() => new CoderShellEnum();

        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            foreach (var item in EnumItems)
            {
                ((CoderShellEnum)TypeDeclarationTrees).AddEnumeratorMember(item);
            }
        }
    }
}
