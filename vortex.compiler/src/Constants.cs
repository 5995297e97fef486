/*
 * Each value is a C# const, so it is copied into every assembly that uses it at build time; an
 * assembly built against an older value keeps that value until it is rebuilt.
 */
namespace vortex.compiler
{
    /// <summary>
    /// Texts the parser and the nodes compare with, write into generated code, or report.
    /// </summary>
    public static class Constants
    {
        #region arrays
        public const string ARRAYMARKER = "[";
        public const string ENDARRAY = "]";
        public const string EMPTY = "";
        #endregion

        #region attributes
        /// <summary>
        /// ControlArgKey and UnaryQuote hold the same one-character text, a double quote, so a test
        /// against either one matches the same input.
        /// </summary>
        public const string ControlArgKey = "\"";
        public const string UnaryQuote = "\"";
        public const string Hide = "hide";
        public const string ReadOnly = "ReadOnly";
        public const string ReadWrite = "ReadWrite";
        public const string ById = "ById";
        public const string Dereferenced = "Dereferenced";
        public const string OmitAttribute = "Omit";
        /// <summary>
        /// OmitAttribute with the "Vortex.Connector" prefix. This is the same namespace that
        /// MapToIndexBaseOfNamespace and PhysicalAddressNamespace hold.
        /// </summary>
        public const string OmitAttributeFullyQualified = "Vortex.Connector.Omit";
        public const string MapToIndexBaseOf = "MapToIndexBaseOf";
        public const string MapToIndexBaseOfNamespace = "Vortex.Connector";
        public const string Address = "Address";
        #endregion

        #region physical address
        public const string PhysicalAddress = "PhysicalAddress";
        public const string PhysicalAddressNamespace = "Vortex.Connector";
        /// <summary>
        /// Each address pattern goes with the argument text of the same role: "%I*" with
        /// PhysicalAddressPlcTypeArg "Input", and "%Q*" with PhysicalAddressProjectTypeArg
        /// "Output".
        /// </summary>
        public const string PhysicalAddressPlcType = "%I*";
        public const string PhysicalAddressProjectType = "%Q*";
        public const string PhysicalAddressPlcTypeArg = "Input";
        public const string PhysicalAddressProjectTypeArg = "Output";
        #endregion

        #region errors
        /// <summary>
        /// Error texts that are reported as they are written here, without any values filled in.
        /// </summary>
        public const string ArrayDeclarationRequiresStaticSpanAllowedDataType = "The element type of an array must be a built-in or a named type.";
        public const string EnumInplaceDeclarationNotAllowed = "An enumeration cannot be declared in place; declare it as a type.";
        public const string MissingReferenceCaretError = "REFERENCE TO is not supported.";
        public const string MissingPointerUsageError = "POINTER TO is not supported.";
        #endregion
    }
}
