namespace vortex.compiler.Compiler
{
    public partial class CodeContext
    {
        /// <summary>
        /// A constant is coded as a readonly value; every other member as a property or field.
        /// </summary>
        public bool IsPropertyOrField => !IsConstant;
    }
}
