using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Compiler
{
    /// <summary>
    /// State shared while a type's nodes are coded: the properties of the VAR section being coded.
    /// </summary>
    public partial class CodeContext
    {
        public AstVarDeclarationGroupProperties VarGroupProperties { get; set; }

        public bool IsConstant => VarGroupProperties != null && VarGroupProperties.Constant;
    }
}
