namespace Vortex.Connector
{
    public class DummyConnectorFactory
    {
        /// <summary>
        /// The parameters are ignored. Every call returns a fresh DummyConnector.
        /// </summary>
        public virtual IConnector CreateConnector(object[] parameters)
        {
            return new DummyConnector();
        }
    }
}
