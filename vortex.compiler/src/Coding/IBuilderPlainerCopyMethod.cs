using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// A copy method of the plain class: a statement per member, then the method itself.
    /// </summary>
    public interface IBuilderPlainerCopyMethod
    {
        void AddPlainerCopyToStatement(AstVarDeclaration member);

        void AddPlainerCopyToStatement(AstArray member);

        void CodePlainerCopyTo(VComplexType vtype);

        void CodePlainerCopyToInterface(VComplexType vtype);
    }
}
