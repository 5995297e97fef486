/*
 * Invokes the supplied action once; any exception propagates to the caller.
 */
using System;

namespace vortex.compiler.Coding.Helpers
{
    public static class FileSystemHelpers
    {
        public static void LoopUntilSucceeds(Action action)
        {
            action();
        }
    }
}
