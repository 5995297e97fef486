/*
 * Exposes facts about the host machine: operating system, system maker and model, total and
 * current memory, processor counts and details, network cards, disk, motherboard and BIOS serial
 * numbers, and display properties as a name-to-value map.
 */
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    public interface ISystemInformation
    {
        string OperatingSystem { get; }

        string SystemName { get; }

        string SystemManufacturer { get; }

        string SystemProductName { get; }

        long TotalPhysicalMemory { get; }

        long CurrentMemoryUsage { get; }

        int ProcessorCount { get; }

        int LogicalProcessorCount { get; }

        string ProcessorId { get; }

        string ProcessorName { get; }

        string ProcessorType { get; }

        string ProcessorArchitecture { get; }

        string[] ProcessorFeatures { get; }

        string[] EthernetCards { get; }

        string[] DiskSerialNumbers { get; }

        string MotherboardSerialNumber { get; }

        string BiosSerialNumber { get; }

        IDictionary<string, object> DisplayProperties { get; }
    }
}
