/*
 * Stands in as an implementation block built from declaration text alone; it reports empty
 * implementation text and no methods or properties.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project.Direct
{
    public class PseudoImplementationBlock : PseudoDeclarationBlock, IImplementationBlock, IDeclarationBlock
    {
        public PseudoImplementationBlock(string declarationText, string name) : base(declarationText, name)
        { }
        public string ImplementationText => string.Empty;

        /// <summary>
        /// A new empty list is returned on each access.
        /// </summary>
        public IEnumerable<Method> Methods => new List<Method>();

        public IEnumerable<Property> Properties => new List<Property>();
    }
}
