namespace Vortex.Connector
{
    /// <summary>
    /// Implemented by the generated twin class of a PLC project.
    /// </summary>
    public interface ITwinController
    {
    }
}
