using System;

namespace Vortex.Connector.Attributes
{
    /// <summary>
    /// Marks a connector assembly as the counterpart of a PLC library; the library's version is
    /// taken from the assembly's informational version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyPlcCounterPart : Attribute
    {
    }
}
