/*
 * Stores a package name passed to the constructor in a read-only field.
 */
using vortex.compiler;

namespace vortex.compiler.Cache
{
    internal sealed class CacheEntry
    {
        readonly string _packageName;

        public CacheEntry(string packageName)
        {
            _packageName = packageName;
        }
    }
}
