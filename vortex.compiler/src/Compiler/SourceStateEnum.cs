namespace vortex.compiler.Compiler
{
    /// <summary>
    /// How far a type's source has been taken; the order counts (see VComplexType.PreCompileClear).
    /// </summary>
    public enum SourceStateEnum
    {
        Uncompiled,
        Declara
    }
}
