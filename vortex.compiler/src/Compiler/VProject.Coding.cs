using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Compiler
{
    public partial class VProject
    {
        /// <summary>
        /// The types the controller itself holds instances of: its programs and global lists.
        /// </summary>
        public IEnumerable<VComplexType> RootTypes => Types.Where(t => t.AstNode is AstNodePROGRAM || t.AstNode is AstNodeGVL);
    }
}
