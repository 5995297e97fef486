namespace vortex.compiler.Coding
{
    /// <summary>
    /// C# keywords used as type names in generated code.
    /// </summary>
    public static class Csharp
    {
        public const string Object = "object";
    }
}
