/*
 * Outcome of a validation. Valid is zero, so it is the default value.
 */
namespace Torsavex.Licensing
{
    public enum ValidationResult
    {
        Valid,
        BadFormat,
        Expired,
        Invalid
    }
}
