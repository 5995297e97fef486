using Torsavex.Licensing;

namespace Talrivo.Licencing
{
    /// <summary>
    /// This machine's hardware id, as the licence messages print it.
    /// </summary>
    public static class HardwareId
    {
        static HardwareId()
        {
            LicenseServices.Current.AddService(typeof(ISystemInformation), new SystemInformation());
        }

        /// <summary>
        /// The machine key of the default hardware components (the system name).
        /// </summary>
        public static string CurrentMachine => new Torsavex.Licensing.HardwareId().ToMachineKey();
    }
}
