namespace Vortex.Adapter.Project
{
    using Vortex.Adapter.Project.Direct;

    /// <summary>
    /// Reads a solution from its files: a .sln, a .slnf, or any file whose folder holds the PLC
    /// projects.
    /// </summary>
    public static class ParseFromFile
    {
        public static ISolution Load(string solutionPath)
        {
            return DirectSolution.Create(solutionPath);
        }
    }
}
