/*
 * Declares a class implementing IAstNodeProvider that adds no members of its own.
 */
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser
{
    public class VortexCompilerAstNodeProvider : IAstNodeProvider
    {
    }
}
