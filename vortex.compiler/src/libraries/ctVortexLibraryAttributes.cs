using System.Collections.Generic;

namespace vortex.compiler.libraries
{
    /// <summary>
    /// The type argument a library descriptor attribute gets for each kind of added property value.
    /// </summary>
    public static class ctVortexLibraryAttributes
    {
        public static Dictionary<object, string> AttributesValuesLib { get; } = new Dictionary<object, string>
        {
            { "string", "typeof(string)" },
            { "double", "typeof(double)" },
            { "int", "typeof(int)" },
            { "bool", "typeof(bool)" }
        };
    }
}
