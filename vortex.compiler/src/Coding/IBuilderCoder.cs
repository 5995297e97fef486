using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// One output of a constructible block; the coder shell hands each declaration to every builder.
    /// </summary>
    public interface IBuilderCoder
    {
        void CodeConstructible(AstConstructibleBlockNode block);

        void CodeAddedPropertyMembers(AstConstructibleBlockNode block);

        void CodeMember(AstVarDeclaration member, CoderShellConstructible coderShell, CodeContext context);

        void CodeMember(AstArray member, CoderShellConstructible coderShell, CodeContext context);

        void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell);

        void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell);

        void CreateDeclarations(VComplexType vtype, CoderShellConstructible coderShell);
    }
}
