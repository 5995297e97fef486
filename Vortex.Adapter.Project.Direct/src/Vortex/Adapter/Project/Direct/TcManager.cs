namespace Vortex.Adapter.Project.Direct
{
    using EnvDTE;
    using TCatSysManagerLib;

    /// <summary>
    /// A system manager of the open solution together with the shell project that holds it.
    /// </summary>
    internal class TcManager
    {
        public ITcSysManager Manager { get; set; }

        public Project Project { get; set; }
    }
}
