/*
 * Extends a declaration block with implementation text plus the methods and properties defined in
 * the block.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project
{
    public interface IImplementationBlock : IDeclarationBlock
    {
        string ImplementationText { get; }
        IEnumerable<Method> Methods { get; }
        IEnumerable<Property> Properties { get; }

    }
}
