/*
 * Each instance method forwards, with no added logic, to the matching method on the object
 * returned by Runner.Runner.Get at the time of the call.
 */
using vortex.compiler.Runner;


namespace vortex.compiler.console.runner
{
    public class ExtensionRunner
    {
        public void CompileAndBuildSolution()
        {
            Runner.Runner.Get.CompileAndBuildSolution();
        }
        public void CompileControllerLibraries()
        {
            Runner.Runner.Get.CompileControllerLibraries();
        }
        public void ControllerLibrariesVersionInfo()
        {
            Runner.Runner.Get.ControllerLibrariesVersionInfo();
        }

        public void Run(string vortexDirectory)
        {
            Runner.Runner.Get.Run(vortexDirectory);
        }

    }
}
