/*
 * Wraps InvalidLicenseConnectorFactory as a ConnectorAdapter, and on construction prints a console
 * warning banner with the machine's hardware ID and the joined parameters.
 */
using Talrivo.Licencing;
using System;

namespace Vortex.Connector
{
    public class InvalidLicenseConnectorAdapter : ConnectorAdapter
    {
        public string Message { get; private set; }

        /// <summary>
        /// The base adapter only receives the factory type; Parameters feed Message alone.
        /// </summary>
        public InvalidLicenseConnectorAdapter(Object[] Parameters): base(typeof(InvalidLicenseConnectorFactory))
        {
            // Comma-joins the parameters, so {"a", 3} gives "a,3" and an empty array gives an
            // empty Message.
            Message = string.Join(",", Parameters);

            Console.WriteLine("==================");
            Console.WriteLine("WARNING : You are using InvalidLicenseConnectorAdapter");
            Console.WriteLine("Go to https://licensing.example/getting-started to get your free developers license");
            Console.WriteLine("Make sure that folder C:\\Talrivo exists and that it contains a license file");
            Console.WriteLine("Your HW ID : " + HardwareId.CurrentMachine);
            Console.WriteLine(Message);
            Console.WriteLine("==================");
        }
    }
}
