/*
 * Adds nothing to DummyConnector; the constructor only invokes the base constructor.
 */
namespace Vortex.Connector
{
    public class InvalidLicenseConnector : DummyConnector
    {
        public InvalidLicenseConnector(): base()
        {
            
        }
    }
}
