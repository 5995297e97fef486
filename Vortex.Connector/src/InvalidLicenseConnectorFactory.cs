/*
 * A factory that ignores its parameters and returns a new InvalidLicenseConnector on every call.
 */
namespace Vortex.Connector
{
    public class InvalidLicenseConnectorFactory : DummyConnectorFactory
    {
        public override IConnector CreateConnector(object[] parameters)
        {
            return new InvalidLicenseConnector();
        }
    }
}
