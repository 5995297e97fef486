using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Vortex.Adapter.Project.Direct
{
    public partial class DirectSolution
    {
        // Project("{type}") = "Name", "relative\path.ext", "{guid}"
        private static readonly Regex SolutionProjectLine = new Regex("^Project\\(\"\\{([^}]*)\\}\"\\)\\s*=\\s*\"[^\"]*\"\\s*,\\s*\"([^\"]*)\"", RegexOptions.Multiline);

        // Solution folders are listed like projects but name no file.
        private const string SolutionFolderType = "2150E333-8FDC-42A3-9474-1A3956D46DE8";

        /// <summary>
        /// The solution that a solution filter (.slnf) names, resolved against the filter's folder;
        /// any other file stands for itself.
        /// </summary>
        private static string GetSolutionFromFilteredSolution(FileInfo solutionFile)
        {
            if (solutionFile.Extension != ".slnf")
            {
                return solutionFile.FullName;
            }

            var solutionPath = (string)JObject.Parse(File.ReadAllText(solutionFile.FullName))["solution"]["path"];
            return Path.GetFullPath(Path.Combine(solutionFile.DirectoryName, ToLocalPath(solutionPath)));
        }

        /// <summary>
        /// Full paths of the projects a .sln lists; for a .slnf only those the filter lists. Any
        /// other file lists none.
        /// </summary>
        private static IEnumerable<string> GetProjectsFromSolution(FileInfo solutionFile)
        {
            if (solutionFile.Extension != ".sln" && solutionFile.Extension != ".slnf")
            {
                return new List<string>();
            }

            var slnFile = new FileInfo(GetSolutionFromFilteredSolution(solutionFile));
            var projects = SolutionProjectLine.Matches(File.ReadAllText(slnFile.FullName))
                                              .Where(m => !string.Equals(m.Groups[1].Value, SolutionFolderType, System.StringComparison.OrdinalIgnoreCase))
                                              .Select(m => Path.GetFullPath(Path.Combine(slnFile.DirectoryName, ToLocalPath(m.Groups[2].Value))))
                                              .ToList();

            if (solutionFile.Extension == ".slnf")
            {
                var filter = JObject.Parse(File.ReadAllText(solutionFile.FullName))["solution"]["projects"]
                                    .Select(p => Path.GetFullPath(Path.Combine(slnFile.DirectoryName, ToLocalPath((string)p))))
                                    .ToList();
                projects = projects.Where(p => filter.Contains(p)).ToList();
            }

            return projects;
        }

        /// <summary>
        /// Solution and project files separate folders with '\'.
        /// </summary>
        public static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
