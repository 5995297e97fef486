namespace Vortex.Adapter.Project.Direct
{
    using System;
    using TCatSysManagerLib;

    /// <summary>
    /// Saves a PLC project of the open solution as a library (.library) and a compiled library
    /// (.compiled-library).
    /// </summary>
    internal class PlcLibraryEmitter
    {
        private readonly string projectName;

        public PlcLibraryEmitter(string projectName)
        {
            this.projectName = projectName;
        }

        /// <summary>
        /// Checks all objects of the IEC project first; a failed check only warns and the save is
        /// still tried. True when both files are saved; a failed save is logged and gives false.
        /// </summary>
        public bool CreateLibrary(string name, string pathWithoutExtension, string assemblyVersion, string plcVersion)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();

            ITcPlcIECProject2 iecProject = AutomationInterface.Get.GetIECProject(projectName);

            if (!iecProject.CheckAllObjects())
            {
                Reporter.Instance.Logger.Warning(
                    "Plc library check all objects failed. You should fix the library project and run the build again. We will try to compile the library though.");
            }

            try
            {
                Reporter.Instance.Logger.Information($"Library compile process for project '{name}' version '{plcVersion}' (assembly '{assemblyVersion}') started...");
                iecProject.SaveAsLibrary(pathWithoutExtension + ".library", false);
                iecProject.SaveAsLibrary(pathWithoutExtension + ".compiled-library", false);
                Reporter.Instance.Logger.Information($"Library compile process for project '{name}' done.");
                return true;
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("Unable to create plc library reason: '" + e.Message + "'");
                return false;
            }
            finally
            {
                MessageFilter.Revoke();
            }
        }
    }
}
