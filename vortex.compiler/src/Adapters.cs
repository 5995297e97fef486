/*
 * Caches one solution for the whole process. The first GetSolution call loads it from the given
 * path, with either the XML parser or a direct file load depending on the retriever type. Later
 * calls return that same object, whatever path or type they pass.
 */
using Vortex.Adapter.Project;
using vortex.compiler.connector;
using vortex.compiler.Compiler.VSolution;

namespace vortex.compiler
{
    public static class Adapters
    {
        public enum RetrieverType
        {
            AIXML,
            DIRECT
        }
        public static IConnectorAdapter Connector => CodeSysConnectorAdapter.Instance;
        private static ISolution solution;
        public static ISolution GetSolution(string solutionPath, RetrieverType retrieverType = RetrieverType.DIRECT)
        {
            if (solution is null)
            {
                switch (retrieverType)
                {
                    case RetrieverType.AIXML:
                        solution = XmlParser201.GetSolution(solutionPath);
                        break;
                    case RetrieverType.DIRECT:
                        // This flag is set on the shared config before the direct load runs.
                        Solution.Config.DoRequireOpenSolution = true;
                        solution = ParseFromFile.Load(solutionPath);
                        break;
                }
            }
            return solution;
        }
    }
}
