/*
 * Checks the licensing side of the connector: the warning and message of the invalid-license
 * adapter, the connector it hands out, and the machine key, which must repeat on one machine and
 * change when other components and a salt are given.
 */
using System;
using System.IO;
using Torsavex.Licensing;
using Vortex.Connector;
using Xunit;

namespace Vortex.Tests
{
    public class ConnectorTests
    {
        [Fact]
        public void InvalidLicenseAdapterWarnsWithHardwareIdAndMessage()
        {
            // Console.Out is swapped for a StringWriter so the adapter's warning can be read back
            // afterwards, and the finally puts the old writer back even when an assertion fails,
            // because the console is shared by every test in the process.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                var adapter = new InvalidLicenseConnectorAdapter(new object[] { "a", 1 });
                Assert.Equal("a,1", adapter.Message);
            }
            finally { Console.SetOut(console); }
            var text = output.ToString();
            Assert.Contains("Your HW ID : " + Talrivo.Licencing.HardwareId.CurrentMachine + Environment.NewLine + "a,1", text);
            Assert.StartsWith("==================", text);
            Assert.Throws<ArgumentNullException>(() => new InvalidLicenseConnectorAdapter(null));
        }

        [Fact]
        public void InvalidLicenseAdapterGivesInvalidLicenseConnector()
        {
            Assert.IsType<InvalidLicenseConnector>(new InvalidLicenseConnectorAdapter(new object[0]).GetConnector(new object[0]));
        }

        [Fact]
        public void MachineKeyComesFromThisMachineAndSalt()
        {
            LicenseServices.Current.AddService(typeof(ISystemInformation), new SystemInformation());
            var key = new HardwareId().ToMachineKey();
            Assert.Equal(key, new HardwareId().ToMachineKey());
            Assert.NotEqual(key, new HardwareId(HardwareComponents.SystemName, new byte[] { 1 }).ToMachineKey());
        }
    }
}
