/*
 * Finds the automation objects for named PLC projects by scanning the open Visual Studio solution
 * through EnvDTE. A lazily created singleton walks every solution project and, recursively, its
 * nested subprojects, and keeps those whose Object is an ITcSysManager. Managers caches that list,
 * and PlcConfigurations maps each manager to its "TIPC" tree item. The three Get lookups search
 * those configurations in turn for the project's node, so each one triggers the scan on first use.
 * The COM message filter is registered if needed before the COM objects are touched and revoked at
 * several exit points.
 */
namespace Vortex.Adapter.Project.Direct
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TCatSysManagerLib;
	using EnvDTE;

    internal class AutomationInterface
    {
        /// <summary>
        /// Searches every PLC configuration for child "&lt;name&gt;", then its child "&lt;name&gt;
        /// Project". Under the "de" culture that second child is "&lt;name&gt;Projekt", with no
        /// space.
        /// </summary>
        public ITcPlcIECProject2 GetIECProject(string projectName)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();

            // The name is built from the prefix-stripped project name plus the culture suffix,
            // e.g. "Talrivo.Motors" gives "Motors Project", or "MotorsProjekt" under "de".
            string name = FilterProjectName(projectName) + GetProjectLanguageMutation();

            // Configurations are tried in order, and the first one whose lookup succeeds supplies
            // the result.
            foreach (ITcSmTreeItem7 configuration in this.PlcConfigurations)
            {
                try
                {
                    // A COMException from the lookup or the cast is swallowed so the next
                    // configuration is tried. Any other exception is rethrown by the bare catch.
                    return (ITcPlcIECProject2)configuration.LookupChild(FilterProjectName(projectName) ?? "")
                        .LookupChild(name);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                catch
                {
                    throw;
                }

            }

            MessageFilter.Revoke();
            // Reached only after every configuration failed the lookup.
            throw new Exception("Unable to retrieve IECProject for '" + projectName + "', we won't be able to compile plc library");
        }

        private string FilterProjectName(string projectName)
        {
            // The check is case-sensitive, and 8 is the length of the prefix, so "Talrivo.Foo"
            // becomes "Foo". Names without the prefix pass through unchanged.
            if (projectName.StartsWith("Talrivo."))
            {
                return projectName.Substring(8, projectName.Length - 8);
            }

            return projectName;
        }

        private string GetProjectLanguageMutation()
        {
            // Only the exact culture string "de" selects the joined German suffix. Every other
            // value, including regional variants, gets " Project" with a leading space.
            if (VsInstance.Get.Culture == "de") return "Projekt";

            return " Project";
        }

        /// <summary>
        /// Unlike GetIECProject, this returns null instead of throwing. LibraryManagement therefore
        /// calls it with ?.
        /// </summary>
        public ITcPlcLibraryManager GetProjectLibraryManager(string projectName)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();

            string name = FilterProjectName(projectName) + GetProjectLanguageMutation();

            foreach (ITcSmTreeItem7 configuration in this.PlcConfigurations)
            {
                try
                {
                    // The "References" child under the project node is the object cast to the
                    // library manager. A failed cast that is not a COMException propagates.
                    return (ITcPlcLibraryManager)configuration.LookupChild(FilterProjectName(projectName) ?? "")
                        .LookupChild(name).LookupChild("References");
                }
                catch (System.Runtime.InteropServices.COMException) { }
                catch { throw; }
                
            }

            Reporter.Instance.Logger.Warning("Unable to retrieve Project library manager for '" + projectName + "' we won't be able to manage plc libraries");
            MessageFilter.Revoke();
            return null;
        }


        /// <summary>
        /// Returns null with a warning when no configuration holds the project.
        /// </summary>
        public ITcSmTreeItem7 GetPlcProject(string projectName)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();
            string name = FilterProjectName(projectName) + GetProjectLanguageMutation();

            foreach (ITcSmTreeItem7 configuration in this.PlcConfigurations)
            {
                // Returns the project node itself. LibraryManagement uses it to reach
                // SystemManager.VsProject when saving after references change.
                try { return (ITcSmTreeItem7)configuration.LookupChild(FilterProjectName(projectName) ?? "").LookupChild(name); }
                catch (System.Runtime.InteropServices.COMException) { }
                catch { throw; }
            }

            Reporter.Instance.Logger.Warning("Unable to retrieve IECProject for '" + projectName + "', we won't be able to compile plc library");
            MessageFilter.Revoke();
            return null;
        }

        // singleton
        private static volatile object _mutex = new object();
        /// <summary>
        /// Created on the first read of Get and reused for the process lifetime.
        /// </summary>
        private static AutomationInterface _instance;

        // singleton
        public static AutomationInterface Get
        {
            get
            {
                // The lock makes concurrent first calls create only one instance.
                lock (_mutex) // thread-safe singleton
                {
                    if (_instance == null)
                    {
                        // The constructor ignores the solution argument, so all state comes from
                        // the lazily built Managers list.
                        _instance = new AutomationInterface(DirectSolution.SharedSolutionFile);
                    }
                }
                return _instance;
            }
        }




        /// <summary>
        /// Null until Managers is first read, then holds the cached list.
        /// </summary>
        private IList<TcManager> _managers;
        private AutomationInterface(string solution)
        {
        }

        /// <summary>
        /// Managers without an ITcSmTreeItem7 "TIPC" item are left out.
        /// </summary>
        internal IEnumerable<ITcSmTreeItem7> PlcConfigurations
        {
            get
            {
                // LookupTreeItem is called twice per manager, once for the type test and once for
                // the cast. ToList means each read of this property queries every manager again.
                return (from p in this.Managers where p.Manager.LookupTreeItem("TIPC") is TCatSysManagerLib.ITcSmTreeItem7 select p.Manager.LookupTreeItem("TIPC") as TCatSysManagerLib.ITcSmTreeItem7).ToList();
            }
        }


        /// <summary>
        /// Built once and cached. Every call throws while the list is empty.
        /// </summary>
        internal IEnumerable<TcManager> Managers
        {
            get
            {
                // The scan runs only once. Because the list is assigned before it is filled, an
                // exception during the scan leaves the entries added so far cached, and later
                // calls do not scan again.
                if (_managers == null)
                {
                    if (!MessageFilter.IsRegistered) MessageFilter.Register();

                    _managers = new List<TcManager>();
                    var projects = SolutionTcProjects();
                    foreach (var tcProject in projects)
                    {
                        if (tcProject.Object is TCatSysManagerLib.ITcSysManager)
                        {
                            _managers.Add(new TcManager() { Manager = tcProject.Object as TCatSysManagerLib.ITcSysManager, Project = tcProject });
                            Reporter.Instance.Logger.Information("Tc system manager '" + tcProject.FullName + "' retrieved.");
                        }                            
                    }
                }
                // Revoke runs on every read, including reads served from the cache.
                MessageFilter.Revoke();
                // The check runs on every read, so an empty cached list makes each call throw.
                if (_managers.Count == 0) throw new Exception("Unable to attach to any Tc project (TcSysManager).");
                return _managers;
            }
        }

        /// <summary>
        /// DTE collections are 1-based, so the loop runs from 1 to Count inclusive.
        /// </summary>
        internal IEnumerable<Project> SolutionTcProjects(List<Project> listOfProjects = null)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();

            // Without a DTE there is no solution to enumerate, so the method stops here before
            // touching Solution.
            if(VsInstance.Get.DTE == null) { throw new Exception("Internal error. No solution loaded."); }

            if (listOfProjects == null)
                listOfProjects = new List<Project>();

            // Count is re-read on each iteration, and Item takes a 1-based index.
            for ( int i = 1; i <= VsInstance.Get.DTE.Solution.Projects.Count; i++)
            {
                Project item = VsInstance.Get.DTE.Solution.Projects.Item(i);
                if (item != null)
                {
                    // A project whose Object cannot be read is skipped. Its items are still
                    // searched below.
                    try
                    {
                        if (item.Object is TCatSysManagerLib.ITcSysManager) listOfProjects.Add(item);
                    }
                    catch(Exception) { }
                }

                // Nested projects, such as those under solution folders, appear only as SubProject
                // of project items, so each top-level project's items are searched as well.
                RetrieveProjectsTcRecursively(VsInstance.Get.DTE.Solution.Projects.Item(i).ProjectItems, listOfProjects);
            }

            return listOfProjects;
        }

        /// <summary>
        /// Descends into subprojects of project items so that nested projects are found. Only
        /// InvalidCastException is swallowed here.
        /// </summary>
        private void RetrieveProjectsTcRecursively(ProjectItems projectItems, List<Project> listOfProjects)
        {
            if (projectItems != null)
            {
                if (!MessageFilter.IsRegistered) MessageFilter.Register();
                for (int i = 1; i <= projectItems.Count; i++)
                {
                    // Only items that expose a SubProject are followed. Plain files and folders
                    // are skipped.
                    if (projectItems.Item(i) != null && projectItems.Item(i).SubProject != null)
                    {
                        Project project = projectItems.Item(i).SubProject;
                        if (project != null)
                        {
                            try
                            {
                                if (project.Object is TCatSysManagerLib.ITcSysManager) listOfProjects.Add(project);
                            }
                            catch (InvalidCastException)
                            {  }
                        }
                        // Recursion depth follows the nesting of the solution, and matches are
                        // appended to the shared list in depth-first order.
                        RetrieveProjectsTcRecursively(projectItems.Item(i).SubProject.ProjectItems,listOfProjects);
                    }                
                }
            }
        }
    }
}
