using System.Collections.Generic;
using System.Text;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// A builder whose output is TypeScript source, one text per declaration.
    /// </summary>
    public interface IBuilderTypeScriptCoder : IBuilderCoder
    {
        List<StringBuilder> DeclarationSyntax { get; }
    }
}
