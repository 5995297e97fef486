/*
 * Keeps a PLC project's library references in step with its declared controller libraries through
 * the automation library manager. AddLibraries loads a per-project cache of names and versions
 * from disk. For each reference that is missing from the project or the cache, or that is a
 * project reference inside the solution, it installs the library file into the System repository,
 * removes and re-adds the reference, and saves the cache. A process-wide signature list keeps the
 * same library file from being installed twice in one run.
 */
namespace Vortex.Adapter.Project.Direct
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using TCatSysManagerLib;

    internal class LibraryManagement
    {
        /// <summary>
        /// Shared by all instances for the life of the process; entries are only ever added.
        /// </summary>
        private static IList<string> InstalledLibraries = new List<string>();

        /// <summary>
        /// Checking if the library has been installed to the repository
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
        public static bool HasBeenInstalledIntoRepository(string signature)
        {
            // Checks and records in one step. The first call for a signature returns false and
            // stores it, and every later call with the same string returns true, so the caller
            // installs at most once per signature.
            if (InstalledLibraries.Any(p => p == signature))
            {
                return true;
            }
            else
            {
                InstalledLibraries.Add(signature);
                return false;
            }
        }

        private readonly ITcPlcLibraryManager libraryManager;

        /// <summary>
        /// Name and version pairs mirrored to refs.tmp, so work done in an earlier run can be
        /// recognised.
        /// </summary>
        private IList<(string name, string version)> installedLibrariesCache { get; set; } = new List<(string name, string version)>();

        public LibraryManagement(string projectName)
        {
            this.libraryManager = AutomationInterface.Get.GetProjectLibraryManager(projectName);            
        }

        public void AddLibraries(PlcProject project)
        {
            MessageFilter.Register();
            LoadLibraryCache(project);
            var refs = project.References.ToList();
            
            bool doRepair = false;

            foreach (ControllerLibrary reference in refs)
            {
                
                // A reference counts as present only if its library name, version and vendor all
                // match an existing project reference.
                var exists = project.GetPlcReferences().Where(p => p.library == reference.LibraryName
                    && p.version == reference.Version && p.vendor == reference.Company).Any();

                var existsInCache = installedLibrariesCache.Where(p => p.name == reference.LibraryName && p.version == reference.Version).Any();
                // Project references that are part of the solution are reprocessed even when both
                // checks pass.
                if (!exists || !existsInCache || (reference.IsProjectReference && reference.IsPartOfSolution))
                {
                    // The signature joins file path, name and version, for example "Foo.library,
                    // Foo, v1.2". A new version or a new file gives a new signature and a fresh
                    // install.
                    if (!HasBeenInstalledIntoRepository(reference.ControllerLibraryFile + ", " + reference.LibraryName + ", v" + reference.Version))
                    {
                        InstallLibraryToRepository("System", reference);
                    }
                    // Removing first lets the re-add replace any reference with the same library
                    // name. Removal errors are ignored.
                    RemoveLibrary(reference);                                        
                    AddControllerLibrary(reference);

                    //potrebuju zajistit cache
                    var detectedItem = installedLibrariesCache.Where(p => p.name == reference.LibraryName).FirstOrDefault();
                    // Keeps one cache entry per library name. If "Foo" is cached at 1.0 and is now
                    // added at 1.2, the 1.0 pair is removed and the 1.2 pair is appended.
                    if (!installedLibrariesCache.Where(p => p.name == reference.LibraryName).Any())
                    {
                        installedLibrariesCache.Add((reference.LibraryName, reference.Version));
                    }
                    else
                    {
                        installedLibrariesCache.Remove(detectedItem);
                        installedLibrariesCache.Add((reference.LibraryName, reference.Version));
                    }

                    // The cache is written after each processed reference, so entries already
                    // handled survive a failure on a later one.
                    SaveLibraryCache(project);
                    doRepair = true;
                }
                else
                {
                    Reporter.Instance.Logger.Information($"Library '{reference.LibraryName} [{reference.Version}({ reference.Company })]' is already referenced by the project '{project.Name}'");
                }
            }
            // The project is saved only if at least one reference was changed. A missing project,
            // system manager or VS project skips the save.
            if (doRepair) (AutomationInterface.Get.GetPlcProject(project.Name)?.SystemManager?.VsProject as EnvDTE.Project)?.Save("");
            
            
            MessageFilter.Revoke();
        }

        public void RemoveLibrary(ControllerLibrary library)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();
            try
            {
                // Any error is swallowed, so AddLibraries goes on to the add that follows.
                this.libraryManager?.RemoveReference(library.LibraryName, "", "");
            }
            catch (Exception)
            {
            }
            MessageFilter.Revoke();
        }

        public void AddControllerLibrary(ControllerLibrary library)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();
            try
            {
                Reporter.Instance.Logger.Information("Installing library '" + library.LibraryName + "' version '" + library.Version + "'");
                // The placeholder and title are used only when both are set; otherwise the library
                // name serves as both.
                if (library.Placeholder!=null && library.Title!=null)
                {
                    this.libraryManager?.AddPlaceholder(library.Placeholder, library.Title, library.Version, library.Company);
                }
                else
                {
                    this.libraryManager?.AddPlaceholder(library.LibraryName, library.LibraryName, library.Version, library.Company);
                }
            }
            catch (Exception ex)
            {
                // A failure whose message says the reference is already contained counts as
                // success. Any other failure is rethrown with the library, the version and the
                // full original exception text.
                if(!ex.Message.Contains("already contained"))
                    throw new Exception("Unable to reference library placeholder '" + library.LibraryName + "' version '" + library.Version + "'" + ex.ToString());
            }

            MessageFilter.Revoke();

        }

        /// <summary>
        /// Lengths are compared first, and two empty files match without being read. Otherwise both
        /// files are read whole and compared byte by byte.
        /// </summary>
        public static bool AreFileContentsEqual(FileInfo fi1, FileInfo fi2) =>
            fi1.Length == fi2.Length &&
            (fi1.Length == 0 || Enumerable.SequenceEqual(File.ReadAllBytes(fi1.FullName), File.ReadAllBytes(fi2.FullName)));

        

        public void InstallLibraryToRepository(string repositoryName, ControllerLibrary libraryFile)
        {
            if (!MessageFilter.IsRegistered) MessageFilter.Register();
            try
            {
                if (libraryFile.IsProjectReference)
                {
                    Reporter.Instance.Logger.Information("Installing project reference plc library '" + libraryFile.LibraryName + "' with overwrite");
                }
                
                foreach (ITcPlcLibRepository repository in libraryManager.Repositories)
                {
                    // Only the repository with the requested name is searched. The search looks
                    // for folders whose names end with the library name, then looks inside the
                    // first such folder for a subfolder named exactly after the version.
                    if (repository.Name == repositoryName)
                    {
                        //check whether the repository contains the library file
                        var libPath = Directory.EnumerateDirectories(repository.Folder, "*" + libraryFile.LibraryName, SearchOption.AllDirectories)
                                .Select(a => Directory.EnumerateDirectories(a, libraryFile.Version ?? ""))
                                .FirstOrDefault()?.FirstOrDefault();

                        if (libPath != null)
                        {
                            
                            FileInfo fileCandidate = new FileInfo(libraryFile.ControllerLibraryFile);
                            string installedLibraryFile = Path.Combine(libPath, fileCandidate.Name);
                             
                            // An identical file already at that path ends the method without
                            // installing. A missing or different file falls through to the
                            // install.
                            if(File.Exists(installedLibraryFile))
                            {
                                FileInfo existingFile = new FileInfo(installedLibraryFile);
                                if(existingFile.Length==fileCandidate.Length && AreFileContentsEqual(existingFile, fileCandidate))
                                {
                                    Reporter.Instance.Logger.Information("Installation of the library '" + libraryFile.LibraryName + "' into repository bypassed. (same file)");
                                    return;
                                }
                            }
                        }
                    }
                }


                // Project references are installed with overwrite set; other references are
                // installed without it.
                this.libraryManager?.InstallLibrary(repositoryName, libraryFile.ControllerLibraryFile, libraryFile.IsProjectReference);

            }
            catch (IOException ex)
            {
                // An IOException is logged and rethrown, except "Library already exists", which is
                // silent and not rethrown. Other exceptions are logged and rethrown.
                if (!ex.Message.Contains("Library already exists"))
                {
                    Reporter.Instance.Logger.Warning("Failed to install library '" + libraryFile.LibraryName + "' " + ex.Message);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Reporter.Instance.Logger.Warning("Failed to install library '" + libraryFile.LibraryName + "' " + ex.Message);
                throw;
            }            
        }

        /// <summary>
        /// Creates a temp folder for the project if it doesn't exist
        /// </summary>
        /// <param name="project"></param>
        /// <returns>The path to temp folder</returns>
        private string GetTemporaryFolder(PlcProject project)
        {
            var tmp = System.IO.Path.Combine(project.Twin.ProjectFileInfo.Directory.FullName, "_meta", "echac");
            if (!System.IO.Directory.Exists(tmp)) System.IO.Directory.CreateDirectory(tmp);
            return tmp;
        }

        private string GetReferencesCacheFile(PlcProject project)
        {
            // For a project file in folder P, the cache file is P\_meta\echac\refs.tmp.
            return System.IO.Path.Combine(GetTemporaryFolder(project), "refs.tmp");           
        }

        private void LoadLibraryCache(PlcProject project)
        {
            try
            {
                using (var stream = new StreamReader(GetReferencesCacheFile(project)))
                {
                    var serializer = new XmlSerializer(this.installedLibrariesCache.GetType());
                    // The runtime type is a list of value tuples, so the XML holds their Item1 and
                    // Item2 fields and not the tuple element names. A missing or unreadable file
                    // leaves the current cache unchanged.
                    this.installedLibrariesCache = serializer.Deserialize(stream) as IList<(string name, string version)>;
                }
            }
            catch (Exception)
            { }
        }

        private void SaveLibraryCache(PlcProject project)
        {
            try
            {
                using (var stream = new StreamWriter(GetReferencesCacheFile(project)))
                {
                    var serializer = new XmlSerializer(this.installedLibrariesCache.GetType());
                    // Overwrites refs.tmp with the whole cache. Write errors are ignored.
                    serializer.Serialize(stream, this.installedLibrariesCache);
                }
            }
            catch (Exception)
            { }
            // The message filter is revoked on every call, whether or not the write succeeded.
            MessageFilter.Revoke();
        }

    }
}
