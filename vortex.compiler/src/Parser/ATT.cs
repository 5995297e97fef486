namespace Vortex.Compiler.Parser
{
    /// <summary>
    /// Messages the nodes report while they are built.
    /// </summary>
    public static class ATT
    {
        public const string NOT_QUALIFIED_IDENTIFIER_CTOR_1 = "Identifier expected.";
    }
}
