/*
 * Contract for a named block exposing its declaration text and a settable list of mirror files.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project
{
    public interface IDeclarationBlock
    {
        string Name { get; }
        string DeclarationText { get; }
        IEnumerable<string> MirrorFiles { get; set; }
    }
}
