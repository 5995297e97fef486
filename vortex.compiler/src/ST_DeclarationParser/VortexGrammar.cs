/*
 * Static lookups that return the term names of the single DeclarationGrammar instance, so callers
 * can search parse trees by name without holding the grammar.
 */
using Vortex.Compiler.Parser;

namespace vortex.compiler.ST_DeclarationParser
{
    /// <summary>
    /// Term names of the declaration grammar, as AstVarDeclaration asks for them.
    /// </summary>
    public static class VortexGrammar
    {
        /// <summary>
        /// Each access reads the shared instance, so every name comes from the same grammar the
        /// parser uses.
        /// </summary>
        private static DeclarationGrammar G => DeclarationGrammar.Instance;

        /// <summary>
        /// The access modifier of a public type.
        /// </summary>
        public static AstNodeBase.AccessModifiersEnum PublicModifier => AstNodeBase.AccessModifiersEnum.Public;

        /// <summary>
        /// Each name is the string its term was created with, the same Term.Name that the tree
        /// helpers compare against.
        /// </summary>
        public static string GetNodeName_CommaSeparatedIdentifiers() => G.CommaSeparatedIdentifiers.Name;
        public static string GetNodeName_IDENTIFIER() => G.IDENTIFIER.Name;
        public static string GetNodeName_REFERENCED() => G.REFERENCED.Name;
        public static string GetNodeName_POINTERED() => G.POINTERED.Name;
        public static string GetNodeName_PHYSICAL_ADDRESS_POINTER() => G.PHYSICAL_ADDRESS_POINTER.Name;
        public static string GetNodeName_CODESYS_ATTRIBUTE() => G.CODESYS_ATTRIBUTE.Name;
        /// <summary>
        /// A search for ClrAttribute finds the bracketed attribute inside a clr reference, not the
        /// {attribute clr ...} wrapper around it.
        /// </summary>
        public static string GetNodeName_ClrAttribute() => G.ClrAttribute.Name;
        public static string GetNodeName_ARRAY_DECLARATION() => G.ARRAY_DECLARATION.Name;
        public static string GetNodeName_TYPE_IDENTIFIER() => G.TYPE_IDENTIFIER.Name;
        public static string GetNodeName_BUILT_IN_OR_QUALIFIED() => G.BUILT_IN_OR_QUALIFIED.Name;
        public static string GetNodeName_ANONYMOUS_ENUM() => G.ANONYMOUS_ENUM.Name;
        public static string GetNodeName_AddPropertyAttribute() => G.AddPropertyAttribute.Name;
        /// <summary>
        /// Member documentation and block documentation have separate content terms, and
        /// AstNodeBase.Init reads only DOCUMENTATION_CONTENT.
        /// </summary>
        public static string GetNodeName_DOCUMENTATION_MEMBER_CONTENT() => G.DOCUMENTATION_MEMBER_CONTENT.Name;
        public static string GetNodeName_DOCUMENTATION_CONTENT() => G.DOCUMENTATION_CONTENT.Name;
        public static string GetNodeName_VALUE_INITIALIZER() => G.VALUE_INITIALIZER.Name;
        public static string GetNodeName_InitValue() => G.InitValue.Name;
    }
}
