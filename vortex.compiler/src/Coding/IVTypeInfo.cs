using Vortex.Connector;
using vortex.compiler.Compiler;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// What a member's type is to the coder: a built-in name (VBaseType) or a project type
    /// (VComplexType).
    /// </summary>
    public interface IVTypeInfo
    {
        KnowableEnum Knowable { get; }

        TypeComplexityEnum TypeComplexity { get; }

        void ParseAndCompile();
    }
}
