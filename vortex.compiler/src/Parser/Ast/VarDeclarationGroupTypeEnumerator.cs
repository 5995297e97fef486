namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// Kind of a VAR section; each name is the grammar term of that section.
    /// </summary>
    public enum VarDeclarationGroupTypeEnumerator
    {
        VAR,
        VAR_INPUT,
        VAR_OUTPUT,
        VAR_IN_OUT,
        VAR_STAT,
        VAR_TEMP,
        VAR_INST,
        VAR_GLOBAL
    }
}
