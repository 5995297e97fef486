/*
 * Finds the running development environment that has the shared solution open and keeps it as a
 * process-wide singleton, created on the first read of Get. Construction blocks and polls the
 * running DTE table every two seconds until that solution appears, then records the UI language as
 * Culture. Comparing the window caption with the solution file name tells whether a solution
 * filter is loaded and where its .slnf file is.
 */
using System;
using System.Linq;
using System.Threading;

using EnvDTE;
using EnvDTE80;


namespace Vortex.Adapter.Project.Direct
{
    public class VsInstance
    {
        #region static

        /// <summary>
        /// Guards creation of the singleton in Get.
        /// </summary>
        private static volatile Object _mutex = new Object();

        private static VsInstance _instance;

        /// <summary>
        /// Read only while the singleton is constructed; changing it later does not affect an
        /// existing instance.
        /// </summary>
        public static bool DoRequireOpenSolution { get; set; } = true;

        private DTE2 _dte;
        #endregion // static



        #region ctors

        private VsInstance(string solutionFile)
            => GetMeDte(solutionFile);
        #endregion // ctors



        private void GetMeDte(string solutionFile)
        {
            // When disabled, the environment is never looked up: _dte stays null, Culture stays
            // null and IsFilteredSolution returns false.
            if (!DoRequireOpenSolution)
                return;

            // Registered for the lookup and culture detection, then revoked once both finish.
            MessageFilter.Register();

            while (_dte == null)
            {
                // Paths are compared case-insensitively. When nothing matches, the default entry
                // gives a null DTE, and the loop logs, sleeps two seconds and tries again with no
                // time limit.
                _dte = ROTAccess.GetRunningDTETable().Where((p) => p.Key.SolutionPath.ToUpperInvariant() == solutionFile.ToUpperInvariant()).FirstOrDefault().Value;

                if (_dte != null)
                    break;

                Reporter.Instance.Logger.Information("Waiting for solution '" + solutionFile + "' to be opened...");
                System.Threading.Thread.Sleep(2000);
            }


            DetermineCulture();


            MessageFilter.Revoke();
        }


        private void DetermineCulture()
        {
            // The command's localized name shows the UI language: the German name gives "de", and
            // any other name gives "en".
            switch (_dte.Commands.Item("File.NewFile").LocalizedName)
            {
                case "File.NewFile":
                {
                    Culture = "en";
                    break;
                }

                case "Datei.NeueDatei":
                {
                    Culture = "de";
                    break;
                }

                default:
                {
                    Culture = "en";
                    break;
                }
            }

            Reporter.Instance.Logger.Information("Language mutation of VS '" + this.Culture + "'");
        }



        #region props

        public string Culture { get; private set; }


        public bool IsFilteredSolution
        {
            get
            {
                if (_dte == null)
                    return false;
                
                var solutionFileName = System.IO.Path.GetFileNameWithoutExtension(_dte.Solution.FileName);
                var caption = _dte.MainWindow.Caption;
                var trimmedCaption = TrimSolutionCaption(caption);

                // A window caption that differs from the solution file name, both trimmed alike, is
                // taken to mean a solution filter is loaded.
                return TrimSolutionCaption(solutionFileName) != trimmedCaption;
            }
        }

        public string FindFilteredSolutionPath
        {
            get
            {
                // Needs a DTE. Searches the solution directory and all subdirectories for the
                // trimmed caption plus ".slnf" and returns the first hit; First throws when there
                // is none.
                var solutionDir = System.IO.Path.GetDirectoryName(_dte.Solution.FileName);
                
                var caption = _dte.MainWindow.Caption;
                var trimmedCaption = TrimSolutionCaption(caption);
                var filterFile = trimmedCaption + ".slnf";

                return (System.IO.Directory.GetFiles(solutionDir, filterFile, System.IO.SearchOption.AllDirectories).First());
            }
        }

        /// <summary>
        /// Removes fixed caption words and every " - " separator, then trims. For example, "App -
        /// Microsoft Visual Studio" becomes "App". Names that themselves contain these words or " -
        /// " lose them too.
        /// </summary>
        public string TrimSolutionCaption(string solutionCaption)
        {
            return
                solutionCaption.Replace("Microsoft Visual Studio", "")
                                    .Replace("(Debugging)", "")
                                    .Replace("Experimental", "")
                                    .Replace(" - ", "")
                                    .Replace("Instance", "")
                                    .Trim();
        }

        public static VsInstance Get
        {
            get
            {
                lock (_mutex)
                {
                    if (_instance == null)
                    {
                        // The shared solution path is read only once, at first access.
                        _instance = new VsInstance(DirectSolution.SharedSolutionFile);
                    }
                }

                return _instance;
            }
        }

        public DTE2 DTE { get { return _dte; } }

        #endregion // props
    }
}
