namespace Vortex.Connector
{
    /// <summary>
    /// A connector that connects to nothing.
    /// </summary>
    public class DummyConnector : IConnector
    {
        public DummyConnector()
        {

        }
    }
}
