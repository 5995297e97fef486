/*
 * Updates the solution project, then parses, compiles and generates sources on
 * Compiler.VSolution.Solution in that order, reporting each stage through Reporter.Instance.
 */
using System;

namespace vortex.compiler.console
{
    public static class BuilderAdapter
    {
        internal static void GetSolutionGenerateCode()
        {
            try
            {
                // Console.Clear throws when output is redirected, so the console is cleared only
                // when it is attached to a terminal.
                if (!Console.IsOutputRedirected) Console.Clear();
                Reporter.Instance.Information("Updating solution...");

                Compiler.VSolution.Solution.CompileSolutionProject();

                Reporter.Instance.Information("Generating sources...");
                Compiler.VSolution.Solution.ParseAndCompile();
                Compiler.VSolution.Solution.GenerateSources();
                Reporter.Instance.Information("Done.");
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so callers never see a failure.
                Reporter.Instance.Error(e, e.ToString());
            }
        }
    }
}
