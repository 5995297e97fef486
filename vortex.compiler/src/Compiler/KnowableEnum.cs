namespace vortex.compiler.Compiler
{
    /// <summary>
    /// How much the compiler knows of a type. A type made from source starts as Source; one
    /// whose source fails to parse, or that has none, is NotKnowable.
    /// </summary>
    public enum KnowableEnum
    {
        Source,
        Known,
        Unknown,
        NotKnowable
    }
}
