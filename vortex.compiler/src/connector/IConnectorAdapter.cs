using System;
using System.Collections.Generic;

namespace vortex.compiler.connector
{
    /// <summary>
    /// What the coder asks of the connector library: its PLC type mapping, and the namespaces
    /// and interfaces the generated code needs.
    /// </summary>
    public interface IConnectorAdapter
    {
        IEnumerable<string> RequiredNamespaces { get; }

        IEnumerable<string> RequiredBlockInterfaces { get; }

        Type GetBuiltInOnLineType(string type);

        Type GetBuiltInShadowType(string type);

        Type GetBuiltInInterface(string type);

        Type GetClrBaseType(string type);

        string GetValueTypeParameterlessCreationExpression(string type);

        string GetValueTypeCreationExpression(string type, string humanReadable, string identifier);
    }
}
