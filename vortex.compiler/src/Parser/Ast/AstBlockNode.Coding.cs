using vortex.compiler.Coding;
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// The generated declarations of the block: its coder shell, made new for each compile.
    /// </summary>
    public partial class AstBlockNode
    {
        public ICoderShell TypeDeclarationTrees { get; private set; }

        public ICoderShell GetConcreteTypeDefinition() => TypeDeclarationTrees;

        /// <summary>
        /// A block that extends a type the project does not know is not compiled.
        /// </summary>
        public bool IsEligibleForCompilation => !IsExtended || IsExtendedByKnownType;

        public void ClearTypeDeclaration()
        {
            TypeDeclarationTrees = CreateCoderShell();
        }

        /// <summary>
        /// A new shell, then the block's members coded into it.
        /// </summary>
        public void CodeBlock(VProject project)
        {
            ClearTypeDeclaration();
            CodeShell();
            Code(new CodeContext(), GetVType());
        }

        protected virtual ICoderShell CreateCoderShell() => null;

        protected virtual void CodeShell()
        {
        }
    }
}
