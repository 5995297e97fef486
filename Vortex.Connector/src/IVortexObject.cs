namespace Vortex.Connector
{
    /// <summary>
    /// Implemented by every generated block.
    /// </summary>
    public interface IVortexObject
    {
    }
}
