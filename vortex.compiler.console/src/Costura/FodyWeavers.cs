/*
 * Resolves assemblies that the runtime cannot find by loading them from Deflate-compressed
 * manifest resources inside the executing assembly. Attach subscribes ResolveAssembly to the
 * current AppDomain's AssemblyResolve event. On each request, ResolveAssembly first checks a cache
 * of names already known to be missing. It then returns an already-loaded assembly with the same
 * name and culture, and only after that looks up and inflates the resource mapped from the
 * lower-cased name. The static constructor fills two maps, one for assembly images and one for
 * symbol files, and symbols are passed to Assembly.Load only when the second map has an entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;


internal class vortexcompilerconsole_ProcessedByFody
{
    internal const string FodyVersion = "6.2.0.0";
    internal const string Costura = "4.1.0.0";
}
namespace Costura
{
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Guards only nullCache; the two name maps are written solely in the static constructor
        /// and only read afterwards.
        /// </summary>
        static readonly object nullCacheLock = new object();
        /// <summary>
        /// Keys are full requested display names (e.Name) for which no embedded resource existed;
        /// entries are never removed, so later requests for the same name return null at once.
        /// </summary>
        static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Keys are lower-case simple names, optionally prefixed by a culture name and a dot;
        /// values are manifest resource names.
        /// </summary>
        static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Holds entries for only a subset of the assemblies; a name missing here means the
        /// assembly is loaded without symbols.
        /// </summary>
        static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each key can appear only once per map.
        /// </summary>
        static AssemblyLoader()
        {
            assemblyNames.Add("commandline", "costura.commandline.dll.compressed");
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            assemblyNames.Add("envdte", "costura.envdte.dll.compressed");
            assemblyNames.Add("envdte100", "costura.envdte100.dll.compressed");
            assemblyNames.Add("envdte80", "costura.envdte80.dll.compressed");
            assemblyNames.Add("envdte90", "costura.envdte90.dll.compressed");
            assemblyNames.Add("envdte90a", "costura.envdte90a.dll.compressed");
            assemblyNames.Add("fluentcommandlineparser", "costura.fluentcommandlineparser.dll.compressed");
            symbolNames.Add("fluentcommandlineparser", "costura.fluentcommandlineparser.pdb.compressed");
            assemblyNames.Add("irony", "costura.irony.dll.compressed");
            assemblyNames.Add("irony.interpreter", "costura.irony.interpreter.dll.compressed");
            symbolNames.Add("irony.interpreter", "costura.irony.interpreter.pdb.compressed");
            symbolNames.Add("irony", "costura.irony.pdb.compressed");
            assemblyNames.Add("microsoft.ai.perfcountercollector", "costura.microsoft.ai.perfcountercollector.dll.compressed");
            assemblyNames.Add("microsoft.applicationinsights", "costura.microsoft.applicationinsights.dll.compressed");
            assemblyNames.Add("microsoft.bcl.hashcode", "costura.microsoft.bcl.hashcode.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.csharp", "costura.microsoft.codeanalysis.csharp.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.csharp.workspaces", "costura.microsoft.codeanalysis.csharp.workspaces.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis", "costura.microsoft.codeanalysis.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.visualbasic", "costura.microsoft.codeanalysis.visualbasic.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.visualbasic.workspaces", "costura.microsoft.codeanalysis.visualbasic.workspaces.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.workspaces.desktop", "costura.microsoft.codeanalysis.workspaces.desktop.dll.compressed");
            assemblyNames.Add("microsoft.codeanalysis.workspaces", "costura.microsoft.codeanalysis.workspaces.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("nuget.common", "costura.nuget.common.dll.compressed");
            assemblyNames.Add("nuget.configuration", "costura.nuget.configuration.dll.compressed");
            assemblyNames.Add("nuget.frameworks", "costura.nuget.frameworks.dll.compressed");
            assemblyNames.Add("nuget.packaging.core", "costura.nuget.packaging.core.dll.compressed");
            assemblyNames.Add("nuget.packaging", "costura.nuget.packaging.dll.compressed");
            assemblyNames.Add("nuget.versioning", "costura.nuget.versioning.dll.compressed");
            assemblyNames.Add("serilog", "costura.serilog.dll.compressed");
            symbolNames.Add("serilog", "costura.serilog.pdb.compressed");
            assemblyNames.Add("serilog.sinks.coloredconsole", "costura.serilog.sinks.coloredconsole.dll.compressed");
            assemblyNames.Add("serilog.sinks.console", "costura.serilog.sinks.console.dll.compressed");
            assemblyNames.Add("serilog.sinks.file", "costura.serilog.sinks.file.dll.compressed");
            symbolNames.Add("serilog.sinks.file", "costura.serilog.sinks.file.pdb.compressed");
            assemblyNames.Add("stdole", "costura.stdole.dll.compressed");
            assemblyNames.Add("system.collections.immutable", "costura.system.collections.immutable.dll.compressed");
            assemblyNames.Add("system.composition.attributedmodel", "costura.system.composition.attributedmodel.dll.compressed");
            assemblyNames.Add("system.composition.convention", "costura.system.composition.convention.dll.compressed");
            assemblyNames.Add("system.composition.hosting", "costura.system.composition.hosting.dll.compressed");
            assemblyNames.Add("system.composition.runtime", "costura.system.composition.runtime.dll.compressed");
            assemblyNames.Add("system.composition.typedparts", "costura.system.composition.typedparts.dll.compressed");
            assemblyNames.Add("system.diagnostics.diagnosticsource", "costura.system.diagnostics.diagnosticsource.dll.compressed");
            assemblyNames.Add("system.reflection.metadata", "costura.system.reflection.metadata.dll.compressed");
            assemblyNames.Add("system.resources.netstandard", "costura.system.resources.netstandard.dll.compressed");
            symbolNames.Add("system.resources.netstandard", "costura.system.resources.netstandard.pdb.compressed");
            assemblyNames.Add("system.text.encoding.codepages", "costura.system.text.encoding.codepages.dll.compressed");
            assemblyNames.Add("tcatsysmanagerlib", "costura.tcatsysmanagerlib.dll.compressed");
            assemblyNames.Add("vortex.adapter.project.direct", "costura.vortex.adapter.project.direct.dll.compressed");
            symbolNames.Add("vortex.adapter.project.direct", "costura.vortex.adapter.project.direct.pdb.compressed");
            assemblyNames.Add("vortex.adapter.project", "costura.vortex.adapter.project.dll.compressed");
            symbolNames.Add("vortex.adapter.project", "costura.vortex.adapter.project.pdb.compressed");
            assemblyNames.Add("vortex.adapter.project.xml.tc3", "costura.vortex.adapter.project.xml.tc3.dll.compressed");
            symbolNames.Add("vortex.adapter.project.xml.tc3", "costura.vortex.adapter.project.xml.tc3.pdb.compressed");
            assemblyNames.Add("vortex.compiler.console.placeholder", "costura.vortex.compiler.console.placeholder.dll.compressed");
            symbolNames.Add("vortex.compiler.console.placeholder", "costura.vortex.compiler.console.placeholder.pdb.compressed");
            assemblyNames.Add("vortex.compiler", "costura.vortex.compiler.dll.compressed");
            assemblyNames.Add("vortex.compiler.parser", "costura.vortex.compiler.parser.dll.compressed");
            symbolNames.Add("vortex.compiler.parser", "costura.vortex.compiler.parser.pdb.compressed");
            symbolNames.Add("vortex.compiler", "costura.vortex.compiler.pdb.compressed");
            assemblyNames.Add("vortex.connector", "costura.vortex.connector.dll.compressed");
            symbolNames.Add("vortex.connector", "costura.vortex.connector.pdb.compressed");
            assemblyNames.Add("vslangproj", "costura.vslangproj.dll.compressed");
        }
        /// <summary>
        /// Maps a null culture to the empty string, so a null culture and the invariant culture
        /// (whose Name is empty) compare as equal.
        /// </summary>
        static string CultureToString(System.Globalization.CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }
        /// <summary>
        /// Scans every assembly in the current domain and returns the first one whose simple name
        /// and culture match, ignoring case; version and public key token are not compared, so a
        /// loaded assembly of any version satisfies the request. Returns null when nothing matches.
        /// </summary>
        static System.Reflection.Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase)
                )
                {
                    return assembly;
                }
            }

            return null;
        }
        static void CopyTo(Stream source, Stream destination)
        {
            // Copies in 81920-byte chunks until Read returns 0, which marks the end of the source.
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
        /// <summary>
        /// A name ending in ".compressed" is inflated into a MemoryStream that is rewound to
        /// position 0 so callers read from the start. The MemoryStream stays open after the using
        /// blocks dispose the resource and deflate streams. Any other name returns the raw resource
        /// stream.
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            var assembly = Assembly.GetExecutingAssembly();

            if (fullName.EndsWith(".compressed"))
            {
                using (var stream = assembly.GetManifestResourceStream(fullName))
                using (var compressStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(compressStream, memStream);
                    memStream.Position = 0;

                    return memStream;
                }
            }

            return assembly.GetManifestResourceStream(fullName);
        }
        /// <summary>
        /// Returns null when the name has no entry in the map; callers treat null as "not
        /// embedded".
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }
        /// <summary>
        /// Sizes the buffer from stream.Length, which needs a seekable stream such as the
        /// MemoryStream built by LoadStream, and fills it with a single Read call.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // Builds the map key. For example, a request for "Serilog" with a neutral culture
            // gives "serilog". A request with culture "de" gives "de.serilog", which has no entry
            // in the shown maps and so yields null.
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = requestedAssemblyName.CultureInfo.Name + "." + assemblyName;
            }

            byte[] assemblyData;
            // A using block accepts a null stream and disposes only non-null ones, so the null
            // check can sit inside it.
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                if (stream == null)
                {
                    return null;
                }

                assemblyData = ReadStream(stream);
            }

            // Symbols are optional; without a symbol entry the code falls through to loading the
            // image alone.
            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolData);
                }
            }

            return Assembly.Load(assemblyData);
        }
        /// <summary>
        /// Lookup order is missing-name cache, then assemblies already loaded, then embedded
        /// resources; null tells the runtime the assembly could not be resolved.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            // Parses the display name (name, version, culture, token) so that the name and culture
            // can be compared separately.
            var requestedAssemblyName = new AssemblyName(e.Name);
            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                // Remembers the failure so repeated requests for the same display name skip the
                // domain scan and the resource lookup.
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }

                // For a retargetable reference, falls back to a normal load by name instead of
                // returning null.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    return Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        /// <summary>
        /// Holds 0 until Attach first runs, then 1.
        /// </summary>
        static int isAttached;

        public static void Attach()
        {
            // Exchange sets 1 and returns the previous value, so only the first caller sees 0 and
            // subscribes; repeated or concurrent calls add the handler only once.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
