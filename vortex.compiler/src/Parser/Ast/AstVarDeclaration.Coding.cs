using System;
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstVarDeclaration
    {
        /// <summary>
        /// No type was read, or the connector has no value type for the built-in type.
        /// </summary>
        public bool Unsupported
        {
            get
            {
                if (VarType == null) return true;
                if (!VarType.IsBuiltIn) return false;
                try
                {
                    Adapters.Connector.GetBuiltInOnLineType(VarType.BuiltInTypeName);
                    return false;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Only visible members are coded.
        /// </summary>
        public bool Supported => IsVisible();

        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            DeclaringVType = type;
            ProjectNamespace = type.DefaultNamespace;

            // An array is coded as the array, with this declaration as its element.
            if (IsArray)
            {
                Array.Code(context, type);
                return;
            }

            var coderShell = type.GetConstructibleDefinition();
            if (VarType == null || VarType.IsBuiltIn)
            {
                coderShell.CodeMember(this, context);
                return;
            }

            var ofType = type.GetVType(VarType);
            SetTypeInfo(ofType);
            SetComplexType(ofType);
            coderShell.CodeMember(ofType, this, context);
        }
    }
}
