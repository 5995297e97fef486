/// <summary>
/// Holds a single constant company name string for the library.
/// </summary>
internal static class Constants
{
    public const string VortexCompanyName = "Vortex.Library";
}
