namespace vortex.compiler.Coding
{
    /// <summary>
    /// What a compile makes of a type. A plain compile leaves the default, Standard, which each
    /// builder reads under its own name (Online, SourceCSharp).
    /// </summary>
    public enum CompilerOutputTypeEnum
    {
        Standard,
        Online = Standard,
        SourceCSharp = Standard,
        Plain,
        Sharp,
        Pelrebex_V2_Upgrade,
        Connector
    }
}
