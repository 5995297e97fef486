/*
 * Base for TypeScript builders; holds the block passed to the constructor and exposes a fixed list
 * of StringBuilders as declaration output.
 */
using System.Collections.Generic;
using System.Text;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    public class BuilderTypeScriptBase
    {
        public BuilderTypeScriptBase(AstConstructibleBlockNode astConstructible)
        {
            AstConstructible = astConstructible;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        protected AstConstructibleBlockNode AstConstructible { get; private set; }

        public List<StringBuilder> DeclarationSyntax { get; } = new List<StringBuilder>();
    }
}
