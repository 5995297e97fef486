/*
 * Supplies the machine facts ISystemInformation asks for. Most come straight from .NET runtime
 * APIs, and the rest come from Linux text files under /proc and /sys through the Read and CpuInfo
 * helpers. Read turns any read failure into an empty string, so where those files are absent the
 * file-backed values come out as empty strings or empty arrays, and ProcessorCount comes out as 1.
 * Every property reads afresh on each access, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.X86;

namespace Torsavex.Licensing
{
    /// <summary>
    /// This machine's values, read through .NET and, on Linux, /proc and /sys. A value that cannot be read is empty.
    /// </summary>
    public sealed class SystemInformation : ISystemInformation
    {
        public string OperatingSystem => RuntimeInformation.OSDescription;

        public string SystemName => Environment.MachineName;

        public string SystemManufacturer => Read("/sys/class/dmi/id/sys_vendor");

        public string SystemProductName => Read("/sys/class/dmi/id/product_name");

        public long TotalPhysicalMemory => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public long CurrentMemoryUsage => Environment.WorkingSet;

        /// <summary>
        /// Counts distinct "physical id" values, that is, sockets: eight cores that all list
        /// physical id 0 give 1. With no /proc/cpuinfo the count is 0, and Max lifts it to 1.
        /// </summary>
        public int ProcessorCount => Math.Max(1, CpuInfo("physical id").Distinct().Count());

        public int LogicalProcessorCount => Environment.ProcessorCount;

        /// <summary>
        /// The processor's signature and feature bits (CPUID leaf 1), as hex; empty off x86.
        /// </summary>
        public string ProcessorId
        {
            get
            {
                if (!X86Base.IsSupported) return string.Empty;
                // Leaf 1 puts the processor signature in EAX and the feature flags in EDX; the
                // result is 16 hex digits, with EDX's eight first.
                var (eax, _, _, edx) = X86Base.CpuId(1, 0);
                return edx.ToString("X8") + eax.ToString("X8");
            }
        }

        public string ProcessorName => CpuInfo("model name").FirstOrDefault() ?? string.Empty;

        public string ProcessorType => CpuInfo("vendor_id").FirstOrDefault() ?? string.Empty;

        public string ProcessorArchitecture => RuntimeInformation.OSArchitecture.ToString();

        public string[] ProcessorFeatures => (CpuInfo("flags").FirstOrDefault() ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);

        public string[] EthernetCards => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
            .Select(n => n.GetPhysicalAddress().ToString()).ToArray();

        /// <summary>
        /// Disks whose serial file is missing, unreadable or empty are left out rather than given
        /// as empty entries.
        /// </summary>
        public string[] DiskSerialNumbers => Directory.Exists("/sys/block")
            ? Directory.GetDirectories("/sys/block").Select(d => Read(Path.Combine(d, "device", "serial"))).Where(s => s.Length > 0).ToArray()
            : new string[0];

        public string MotherboardSerialNumber => Read("/sys/class/dmi/id/board_serial");

        public string BiosSerialNumber => Read("/sys/class/dmi/id/product_serial");

        public IDictionary<string, object> DisplayProperties => new Dictionary<string, object>();

        private static string Read(string path)
        {
            try { return File.ReadAllText(path).Trim(); }
            catch (Exception) { return string.Empty; }
        }

        private static IEnumerable<string> CpuInfo(string key)
        {
            // Each line splits at its first colon only, so values that hold colons stay whole, and
            // keys compare exactly after trimming: "model name\t: X" yields "X". /proc/cpuinfo
            // repeats keys for each logical processor, which is why callers take the first or the
            // distinct values.
            return Read("/proc/cpuinfo").Split('\n')
                .Select(line => line.Split(':', 2))
                .Where(parts => parts.Length == 2 && parts[0].Trim() == key)
                .Select(parts => parts[1].Trim());
        }
    }
}
