using System.Collections.Generic;

namespace vortex.compiler.SourceProvider
{
    /// <summary>
    /// Source of one PLC type: its declaration text, and the declarations of its methods and
    /// properties.
    /// </summary>
    public class SType
    {
        public SType(string name, string declarations, IEnumerable<SMethod> methods = null, IEnumerable<SProperty> properties = null)
        {
            Name = name;
            Declarations = declarations;
            Methods = methods ?? new List<SMethod>();
            Properties = properties;
        }

        public string Name { get; private set; }

        public string Declarations { get; private set; }

        public IEnumerable<SMethod> Methods { get; private set; }

        /// <summary>
        /// Null when the type's properties are not given.
        /// </summary>
        public IEnumerable<SProperty> Properties { get; private set; }
    }

    public class SMethod
    {
        public SMethod(string name, string methodSource)
        {
            Name = name;
            MethodSource = methodSource;
        }

        public string Name { get; private set; }

        public string MethodSource { get; private set; }
    }

    public class SProperty
    {
        public SProperty(string name, string propertySource)
        {
            Name = name;
            PropertySource = propertySource;
        }

        public string Name { get; private set; }

        public string PropertySource { get; private set; }
    }
}
