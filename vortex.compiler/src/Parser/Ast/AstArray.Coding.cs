namespace vortex.compiler.Parser.Ast
{
    public partial class AstArray
    {
        public bool Supported => Var != null && Var.Supported;

        /// <summary>
        /// The allocation of the plain array, e.g. "new System.Boolean[4]" for ARRAY[0..3] OF BOOL.
        /// </summary>
        internal string VariableSize() => "new " + GetPlainerElementType();
    }
}
