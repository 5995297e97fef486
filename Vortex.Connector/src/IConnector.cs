namespace Vortex.Connector
{
    /// <summary>
    /// A connection to a controller, as handed out by a connector adapter.
    /// </summary>
    public interface IConnector
    {
    }
}
