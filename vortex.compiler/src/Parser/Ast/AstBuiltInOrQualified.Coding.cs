using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// The names a member's type has in the generated code: the connector's value types for a
    /// built-in type, the project type's generated types for a type name.
    /// </summary>
    public partial class AstBuiltInOrQualified
    {
        /// <summary>
        /// Without an explicit base type an enumeration is an INT.
        /// </summary>
        private const string DefaultEnumeratorType = "INT";

        public bool IsComposed => !IsBuiltIn;

        public string OnlinerTypeName => IsBuiltIn
            ? Adapters.Connector.GetBuiltInOnLineType(BuiltInTypeName).FullName
            : Qualified.QualifiedName;

        public string OnlinerInterfaceTypeName => IsBuiltIn
            ? Adapters.Connector.GetBuiltInInterface(BuiltInTypeName).FullName
            : Qualified.OnlinerInterfaceTypeName;

        public string ShadowerInterfaceTypeName => IsBuiltIn
            ? Adapters.Connector.GetBuiltInShadowType(BuiltInTypeName).FullName
            : Qualified.ShadowerInterfaceTypeName;

        /// <summary>
        /// The CLR type of the value for a built-in type, e.g. INT gives System.Int16.
        /// </summary>
        public string PlainerTypeName => IsBuiltIn
            ? Adapters.Connector.GetClrBaseType(BuiltInTypeName).GetGenericArguments()[0].FullName
            : Qualified.PlainerTypeName;

        /// <summary>
        /// A member of an enumeration type is coded as its base type; the qualified name stays for
        /// the attribute that maps it back.
        /// </summary>
        public void MakeEnumeratorType(AstNodeENUM astEnum)
        {
            BuiltIn = astEnum?.BaseType ?? AstBuiltInTypeNode.Create(DefaultEnumeratorType);
        }
    }
}
