using vortex.compiler.Coding;
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstConstructibleBlockNode
    {
        protected override ICoderShell CreateCoderShell() => new CoderShellConstructible(this);

        protected override void CodeShell()
        {
            ((CoderShellConstructible)TypeDeclarationTrees).CodeConstructible(this);
        }

        /// <summary>
        /// A program or global list: its var sections, methods and added properties. Function
        /// blocks, structs and unions code their own.
        /// </summary>
        protected override void CodeMe(CodeContext context, VComplexType vtype)
        {
            VarDeclarationSection?.Code(context, vtype);

            foreach (var method in vtype.AstMethods)
            {
                method.Code(context, vtype);
            }

            vtype.GetConstructibleDefinition().CodeAddedPropertyMembers(this);
        }
    }
}
