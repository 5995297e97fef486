namespace Vortex.Localizations.Abstractions
{
    /// <summary>
    /// Translates the texts of generated objects.
    /// </summary>
    public interface ITranslator
    {
    }
}
