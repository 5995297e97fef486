/*
 * Builds a handle that pairs a library manager and a library emitter for one named PLC project,
 * but only when an open solution is required. Construction is retried to get past failures from
 * the automation interface.
 */
namespace Vortex.Adapter.Project.Direct
{
    using System;
    using System.Threading;

    internal class AutomationProject
    {
        private AutomationProject()
        {
        }

        internal static AutomationProject Create(string projectName)
        {
            // Without the open-solution requirement nothing is attempted and the caller gets null.
            if (!VsInstance.DoRequireOpenSolution) return null;

            int i = 0;
            AutomationProject projectAutomator;

            while (true)
            {
                MessageFilter.Register();
                try
                {
                    projectAutomator = new AutomationProject
                    {
                       ProjectLibraryManager = new LibraryManagement(projectName),
                       LibraryEmitter = new PlcLibraryEmitter(projectName)
                    };
                }
                catch (Exception ex)
                {
                    // Up to three retries with a two-second pause each, so there are four attempts
                    // and about six seconds of waiting before giving up.
                    if (i<3)
                    {
                        ++i;
                        Thread.Sleep(1000 * 2);
                        continue;
                    }
                    else
                    {
                        // After the fourth failure the flag is checked again. If it is still set,
                        // the last error message goes into the thrown exception; otherwise null is
                        // returned.
                        if (VsInstance.DoRequireOpenSolution) throw new Exception("Failed to retrieve Tc project '" + projectName + "' \n'" + ex.Message + "'");
                        else projectAutomator = null;
                    }
                }
                break;
            }

            return projectAutomator;
        }

        public LibraryManagement ProjectLibraryManager { get; private set; }

        public PlcLibraryEmitter LibraryEmitter { get; private set; }
    }
}
