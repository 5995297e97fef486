using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// A builder whose output is one C# type declaration.
    /// </summary>
    public interface IBuilderCSharpCoder : IBuilderCoder
    {
        TypeDeclarationSyntax DeclarationSyntax { get; }
    }
}
