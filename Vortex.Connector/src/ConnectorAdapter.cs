using System;

namespace Vortex.Connector
{
    public class ConnectorAdapter
    {
        private readonly Type factoryType;

        /// <summary>
        /// The factory type names a DummyConnectorFactory, or a type derived from it, that makes
        /// this adapter's connectors.
        /// </summary>
        public ConnectorAdapter(Type factoryType)
        {
            this.factoryType = factoryType;
        }

        /// <summary>
        /// Creates the factory and returns the connector it makes from the parameters.
        /// </summary>
        public IConnector GetConnector(object[] parameters)
        {
            return ((DummyConnectorFactory)Activator.CreateInstance(factoryType)).CreateConnector(parameters);
        }
    }
}
