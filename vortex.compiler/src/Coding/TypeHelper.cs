using Vortex.Connector;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// Type names and constant values the builders put into the generated code.
    /// </summary>
    public static class TypeHelper
    {
        public static string BaseVortexerObjectInterface => typeof(IVortexObject).FullName;

        public static string BaseVortexConnectorInterface => typeof(IConnector).FullName;

        /// <summary>
        /// The initial value of a built-in variable as C# text: TRUE gives "true", 'abc' gives
        /// "\"abc\"". Null for a composed type or a variable without an initial value.
        /// </summary>
        public static object GetBuiltInByVariableType(AstVarDeclaration variable)
        {
            if (!variable.VarType.IsBuiltIn || variable.InitValue == null)
            {
                return null;
            }

            var clrType = Adapters.Connector.GetClrBaseType(variable.VarType.BuiltInTypeName).GetGenericArguments()[0];
            if (clrType == typeof(bool))
            {
                return variable.InitValue.ToLowerInvariant();
            }

            if (clrType == typeof(string))
            {
                return "\"" + variable.InitValue.Trim('\'', '"') + "\"";
            }

            return variable.InitValue;
        }

        /// <summary>
        /// The value a constant member is initialised with; null when it has none.
        /// </summary>
        public static object DecoratedMemberNameFactory(AstVarDeclaration variable) => GetBuiltInByVariableType(variable);
    }
}
