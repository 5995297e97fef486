namespace Vortex.Adapter.Project
{
    using Vortex.Adapter.Project.Xml.Tc3;

    /// <summary>
    /// Reads a solution through the automation interface of the shell that has it open; waits
    /// until a shell has it open.
    /// </summary>
    public static class XmlParser201
    {
        public static ISolution GetSolution(string solutionPath)
        {
            return Tc3Solution.Create(solutionPath);
        }
    }
}
