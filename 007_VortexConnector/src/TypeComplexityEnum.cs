namespace Vortex.Connector
{
    public enum TypeComplexityEnum
    {
        Unknown,
        Base,
        ComplexType,
        Code,
        Enum,
        Class
    }
}
