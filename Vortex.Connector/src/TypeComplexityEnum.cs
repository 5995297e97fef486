/*
 * Five kinds of type; Unknown, being 0, is the default.
 */
namespace Vortex.Connector
{
    public enum TypeComplexityEnum
    {
        Unknown,
        Base,
        Code,
        Enum,
        Class
    }
}
