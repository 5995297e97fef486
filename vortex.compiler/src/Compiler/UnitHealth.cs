namespace vortex.compiler.Compiler
{
    /// <summary>
    /// A project turns Unhealthy when a declaration in it fails to parse.
    /// </summary>
    public enum UnitHealth
    {
        Healthy,
        Unhealthy
    }
}
