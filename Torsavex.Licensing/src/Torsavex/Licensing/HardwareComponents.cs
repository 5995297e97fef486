using System;

namespace Torsavex.Licensing
{
    /// <summary>
    /// The hardware components a <see cref="HardwareId"/> is computed from.
    /// </summary>
    [Flags]
    public enum HardwareComponents
    {
        Cpu = 1,
        Ethernet = 2,
        Disk = 4,
        Motherboard = 8,
        Bios = 16,
        SystemName = 32
    }
}
