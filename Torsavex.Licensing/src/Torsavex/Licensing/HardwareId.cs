using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Represents the hardware id used to secure <see cref="LicenseType.Node"/> and <see cref="LicenseType.StationNode"/> licenses.
    /// </summary>
    public class HardwareId
    {
        private byte[] salt;
        private HardwareComponents components;
        /// <summary>
        /// Gets or sets the salt (applied to the hardware id).
        /// </summary>
        /// <value>The salt array.</value>
        public byte[] Salt
        {
            get { return this.salt; }
            set { this.salt = value; }
        }
        /// <summary>
        /// Gets or sets the hardware components.
        /// </summary>
        /// <value>The hardware components.</value>
        public HardwareComponents RequiredComponents
        {
            get { return this.components; }
            set { this.components = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareId"/> class.
        /// </summary>
        public HardwareId()
        {
            RequiredComponents = HardwareComponents.SystemName;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareId"/> class.
        /// </summary>
        /// <param name="components">The hardware components.</param>
        public HardwareId(HardwareComponents components)
        {
            this.RequiredComponents = components;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareId"/> class.
        /// </summary>
        /// <param name="components">The components.</param>
        /// <param name="salt">The salt.</param>
        public HardwareId(HardwareComponents components, byte[] salt)
        {
            this.RequiredComponents = components;
            this.Salt = salt;
        }
        /// <summary>
        /// Converts this <see cref="HardwareId"/> instance to its string representation. This is called Machine Key.
        /// </summary>
        /// <param name="tokenSize">Size of the license key in groups of 5 characters.</param>
        /// <returns>Returns the hardware Id of the current machine.</returns>
        public string ToMachineKey(int tokenSize = 5)
        {
            return LicenseKeyCodec.FormatKey(ComputeMachineKey(this.RequiredComponents, this.Salt), tokenSize);
        }
        /// <summary>
        /// Determines whether specified key equals to the current system's hardware id.
        /// </summary>
        /// <param name="key">The hardware id key.</param>
        /// <returns><c>true</c> if the specified key is valid; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">Invalid argument.</exception>
        public static bool IsValid(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (key.Length == 0) throw new ArgumentException("key");
            var si = GetSystemInformation();
            var components = (HardwareComponents)LicenseKeyCodec.ExtractValue(key);
            byte[] salt = LicenseKeyCodec.ExtractData(key);
            byte[] hwId = LicenseKeyCodec.GetComputerSignature(si, components, salt);
            return LicenseKeyCodec.ValidateKey(key, hwId, salt);
        }

        private string ComputeMachineKey(HardwareComponents components, byte[] salt)
        {
            var hardwareId = LicenseKeyCodec.GetComputerSignature(GetSystemInformation(), components, salt);
            return LicenseKeyCodec.GenerateKey((int)components, hardwareId, salt);
        }
        private static ISystemInformation GetSystemInformation()
        {
            var si = (ISystemInformation)LicenseServices.Current.GetService(typeof(ISystemInformation));
            if (si == null) throw new InvalidOperationException("IServiceContainer does not contain ISystemInformation service");
            return si;
        }
    }
}
