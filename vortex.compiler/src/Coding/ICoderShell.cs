/*
 * Hands out the C# declarations generated for one type. CreateTypeDeclaration codes them from the
 * type, and the properties return them either all together or one output at a time: online, online
 * interface, shadow interface, plain and enum.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp;
using vortex.compiler.Compiler;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// The generated declarations of one type: what AstBlockNode.TypeDeclarationTrees holds.
    /// </summary>
    public interface ICoderShell
    {
        void CreateTypeDeclaration(VComplexType vtype);

        IEnumerable<CSharpSyntaxNode> CSharpDeclarationSyntaxNodes { get; }

        CSharpSyntaxNode OnlineCSharpDeclarationSyntaxNodes { get; }

        CSharpSyntaxNode IOnlineCSharpDeclarationSyntaxNodes { get; }

        CSharpSyntaxNode IShadowCSharpDeclarationSyntaxNodes { get; }

        CSharpSyntaxNode PlainCSharpDeclarationSyntaxNodes { get; }

        CSharpSyntaxNode EnumCSharpDeclarationSyntaxNodes { get; }
    }
}
