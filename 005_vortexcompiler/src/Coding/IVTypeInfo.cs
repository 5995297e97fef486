using System;
using System.Collections.Generic;
using Vortex.Connector;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// What a member's type is to the coder: a built-in name (VBaseType) or a project type
    /// (VComplexType).
    /// </summary>
    public interface IVTypeInfo
    {
        string TypeName { get; }

        string DefaultNamespace { get; }

        KnowableEnum Knowable { get; }

        TypeComplexityEnum TypeComplexity { get; }

        void ParseAndCompile();

        IEnumerable<AstClrAttribute> TypeAttributes(Type builderType);
    }
}
