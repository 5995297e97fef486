/*
 * Gathers stateless static helpers for the licensing code: hex and byte-order handling, XOR
 * masking and random buffers, a string hash that seeds a digest-based Guid, name matching against
 * plain strings or patterns, reflection and public-key lookups, XML readers, and JSON diagnostic
 * reports. The class keeps no fields, so calls can come in any order. A few methods build on each
 * other: ToHexString uses ByteToStringTwoHex, CreateGuidFromString uses ComputeStringHash,
 * GetElementBytes uses ToBase64Bytes, and the process report nests module reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

internal static class Utilities
{
    /// <summary>
    /// Each byte becomes two characters, high nibble first: 175 gives 10 and 15, so "AF" or "af".
    /// Null or empty input gives an empty string.
    /// </summary>
    internal static string ToHexString(byte[] bytes, bool upperCase)
    {
        if ((bytes == null) || (bytes.Length == 0)) { return string.Empty; }
        char[] chArray = new char[bytes.Length * 2]; // hex chars
        for (int index = 0; index < bytes.Length; index++)
        {
            byte num2 = bytes[index];
            chArray[index * 2] = ByteToStringTwoHex(num2 >> 4, upperCase);
            chArray[(index * 2) + 1] = ByteToStringTwoHex(num2 & 15, upperCase);
        }
        return new string(chArray);
    }

    /// <summary>
    /// Maps one nibble from 0 to 15 to its digit: 7 gives 48+7, which is '7', and 12 gives 0x41+2,
    /// which is 'C'.
    /// </summary>
    private static char ByteToStringTwoHex(int value, bool upperCase)
    {
        for (int i = 0; i <= value; i++)
        {
            if (value <= 9) { return (char)(value + 48); } // 0-9
        }
        return (char)((value - 10) + (upperCase ? 0x41 : 0x61)); // A-F or a-f
    }

    /// <summary>
    /// Reads exactly bytesToRead bytes and reverses their order, so a field stored in the opposite
    /// byte order comes back as expected.
    /// </summary>
    public static byte[] ReadReversedBytes(BinaryReader reader, int bytesToRead)
    {
        byte[] bytes = reader.ReadBytes(bytesToRead);
        // BinaryReader.ReadBytes returns fewer bytes at end of stream, so a short read throws here
        // instead of returning a partial value.
        if (bytes.Length != bytesToRead) { throw new InvalidOperationException(StringDecoder.DecodeString("", 62005)); }
        Array.Reverse(bytes);
        return bytes;
    }

    /// <summary>
    /// Counterpart of ReadReversedBytes. It reverses a cloned copy so the caller's array is left
    /// untouched.
    /// </summary>
    public static void WriteReversedBytes(BinaryWriter writer, byte[] bytes)
    {
        byte[] array = (byte[])bytes.Clone();
        Array.Reverse(array);
        writer.Write(array);
    }

    /// <summary>
    /// XORs bytes[index] through bytes[index+count-1] in place, cycling the salt from its start.
    /// With a salt of 3 bytes and a count of 5, salt positions 0,1,2,0,1 are used. The salt must
    /// not be empty, and index+count must stay within bytes.
    /// </summary>
    public static void XorBytes(byte[] bytes, byte[] salt, int index, int count)
    {
        int saltLen = salt.Length;
        for (int i = 0; i < count; i++)
        {
            bytes[i + index] = (byte)(bytes[i + index] ^ salt[i % saltLen]);
        }
    }

    public static byte[] CreateRandomBytes(int length)
    {
        byte[] bytes = new byte[length];
        new RandomSource().NextBytes(bytes);
        return bytes;
    }

    public static bool IsNullOrEmptyArray(byte[] array)
    {
        return (array == null) || (array.Length == 0);
    }

    public static bool IsNullOrEmpty<T>(this T[] array)
    {
        return (array == null) || (array.Length == 0);
    }

    /// <summary>
    /// An empty or null pattern list matches any input. Otherwise each entry is tried first as an
    /// exact string under the given comparison, then as an AssemblyNamePattern regex when it is
    /// recognised as a pattern.
    /// </summary>
    public static bool ListContainsMatch(List<string> pattern, string input, StringComparison comparison)
    {
        if ((pattern == null) || (pattern.Count == 0)) { return true; }
        foreach (string str in pattern)
        {
            Regex regex = null;
            if (AssemblyNamePattern.IsPattern(str))
            {
                // Any comparison other than Ordinal, including OrdinalIgnoreCase, makes the regex
                // case-insensitive.
                if (comparison != StringComparison.Ordinal)
                {
                    regex = new AssemblyNamePattern(str, RegexOptions.IgnoreCase);
                }
                else
                {
                    regex = new AssemblyNamePattern(str);
                }
            }
            if (string.Equals(str, input, comparison))
            {
                return true;
            }
            if ((regex != null) && regex.IsMatch(input))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null or empty input returns a fixed constant. Otherwise each character is shifted by a count
    /// that cycles through 0 to 31, so the 33rd character uses shift 0 again, and the result is
    /// XOR-folded into the hash.
    /// </summary>
    public static int ComputeStringHash(string value)
    {
        if (string.IsNullOrEmpty(value)) { return 19218983; }
        int hash = 0;
        int shift = 0;
        for (int i = 0; i < value.Length; i++)
        {
            int current = value[i];
            hash ^= (current << shift) | ((current >> shift) ^ 1160882098);
            shift = (shift + 1) % 0x20;
        }
        return hash;
    }

    /// <summary>
    /// Gives the same Guid for the same string: the DigestBuilder is seeded with the string's hash
    /// and then fed its UTF-8 bytes.
    /// </summary>
    public static Guid CreateGuidFromString(string value)
    {
        DigestBuilder md5 = new DigestBuilder(ComputeStringHash(value));
        var fixedBytes = Encoding.UTF8.GetBytes(value);
        md5.TransformBlock(fixedBytes, 0, fixedBytes.Length);
        return md5.TransformFinalBlock();
    }

    /// <summary>
    /// Returns true for null, for empty strings and for strings made only of whitespace. The first
    /// non-whitespace character returns false.
    /// </summary>
    public static bool ContainsNoWhitespace(string input)
    {
        if (input == null) { return true; }
        for (int i = 0; i < input.Length; i++) { if (!char.IsWhiteSpace(input[i])) return false; } return true;
    }

    /// <summary>
    /// Returns the trimmed input. If it is longer than maxLength it is cut and "..." is added, so
    /// the result can be maxLength+3 long. For example, "  abcdef " with 3 gives "abc...".
    /// maxLength must not be negative.
    /// </summary>
    public static string TruncateTrimmed(string input, int maxLength)
    {
        if (input == null) { return null; }
        input = input.Trim();
        if (input.Length > maxLength)
        {
            input = input.Substring(0, maxLength) + "...";
        }
        return input;
    }

    internal static object CreateInstance(Type type)
    {
        return CreateInstanceWithArgs(type, null);
    }

    /// <summary>
    /// Null args selects the parameterless constructor in Activator.CreateInstance.
    /// </summary>
    internal static object CreateInstanceWithArgs(Type type, object[] args)
    {
        if (type == null) { throw new ArgumentNullException(StringDecoder.DecodeString("", 59731)); }

        return Activator.CreateInstance(type, args);
    }

    internal static Attribute GetCustomAttributeOf(Type type, Type attribute, bool inherit = false)
    {
        return Attribute.GetCustomAttribute(type, attribute, inherit);
    }

    internal static byte[] GetTypePublicKey(Type type)
    {
        if (type == null) throw new ArgumentNullException(StringDecoder.DecodeString("", 60468));
        return GetAssemblyPublicKey(type.Assembly);
    }

    /// <summary>
    /// Returns null instead of a key unless the assembly's public key is exactly 160 bytes.
    /// Unsigned assemblies therefore also give null.
    /// </summary>
    internal static byte[] GetAssemblyPublicKey(Assembly assembly)
    {
        if (assembly == null) throw new ArgumentNullException(StringDecoder.DecodeString("", 62012));
        byte[] key = assembly.GetName().GetPublicKey();
        if (!ValidateKeyToken(key)) { return null; }
        return key;
    }

    private static bool ValidateKeyToken(byte[] key)
    {
        if ((key == null) || (key.Length == 0)) { return false; }
        return key.Length == 160;
    }

    public static string GetElementValue(this XElement element, string name)
    {
        XElement xElement = element.Element(name);
        if (xElement != null)
        {
            return xElement.Value;
        }
        return null;
    }

    public static byte[] GetElementBytes(this XElement element, string name)
    {
        XElement xElement = element.Element(name);
        if (xElement != null)
        {
            return ToBase64Bytes(xElement);
        }
        return null;
    }

    /// <summary>
    /// The element's text must be valid Base64, or Convert.FromBase64String throws FormatException.
    /// </summary>
    public static byte[] ToBase64Bytes(this XElement element)
    {
        string value = element.Value;
        if (value != null)
        {
            return Convert.FromBase64String(value);
        }
        return null;
    }

    public static string GetAttributeValue(this XElement element, string name)
    {
        XAttribute xAttribute = element.Attribute(name);
        if (xAttribute != null)
        {
            return xAttribute.Value;
        }
        return null;
    }

    /// <summary>
    /// A missing attribute or one that fails to parse both give null, because parse exceptions are
    /// swallowed. RoundtripKind keeps the UTC or local kind written by FormatXmlDateTime's "O"
    /// format.
    /// </summary>
    public static DateTime? GetAttributeDateTime(this XElement element, string name)
    {
        XAttribute dateTimeElement = element.Attribute(name);
        try
        {
            if (dateTimeElement != null)
            {
                return DateTime.Parse(dateTimeElement.Value, null, System.Globalization.DateTimeStyles.RoundtripKind);
            }
        }
        catch (Exception) { }
        return null;
    }

    public static string FormatXmlDateTime(DateTime value)
    {
        return XmlConvert.ToString(value, "O");
    }

    /// <summary>
    /// Only the top-level call collects inner exceptions. The chain is flattened, so A wrapping B
    /// wrapping C gives A a list [B, C]. The recursive calls pass false, so B and C carry no nested
    /// list of their own.
    /// </summary>
    public static JsonObject BuildExceptionReport(Exception exception, bool allExceptions = true, bool showStackTrace = true)
    {
        JsonObject d = new JsonObject();
        d.AddProperty("ExceptionDetail", exception.Message);
        d.AddProperty("ExceptionName", exception.GetType().FullName);
        d.AddProperty("SourceCode", exception.Source);
        if (showStackTrace)
        {
            d.AddProperty("StackTrace", StackTraceToArray(exception.StackTrace));
        }
        if (allExceptions && (exception.InnerException != null))
        {
            var innerExceptions = new List<JsonNode>();
            var innerException = exception.InnerException;
            while (innerException != null)
            {
                innerExceptions.Add(BuildExceptionReport(innerException, false));
                innerException = innerException.InnerException;
            }
            d.AddProperty("InnerExceptions", innerExceptions.ToArray());
        }
        return d;
    }

    /// <summary>
    /// Splits on any line ending and drops blank lines. A null or empty trace gives null.
    /// </summary>
    private static string[] StackTraceToArray(string stackTrace)
    {
        if (string.IsNullOrEmpty(stackTrace)) { return null; }
        return stackTrace.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
    }

    public static JsonObject BuildAssemblyReport(Assembly assembly)
    {
        JsonObject d = new JsonObject();
        d.AddProperty("FullName", assembly.FullName);
        d.AddProperty("GlobalAssemblyCache", assembly.GlobalAssemblyCache);
        // Location is empty for assemblies loaded from memory, so no file version can be read. A
        // failed version read only leaves out "Version".
        if (!string.IsNullOrEmpty(assembly.Location))
        {
            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                d.AddIfNotEmpty("Version", versionInfo.FileVersion);
            }
            catch (Exception)
            {
            }
        }
        d.AddProperty("IsFullyTrusted", assembly.IsFullyTrusted);
        return d;
    }

    public static JsonObject BuildProcessReport(Process process, bool includeModules = false)
    {
        JsonObject d = new JsonObject();
        d.AddProperty(StringDecoder.DecodeString("", 57452), process.Id);
        d.AddProperty(StringDecoder.DecodeString("", 62217), process.SessionId);
        d.AddIfNotEmpty("ProcessName", process.ProcessName);
        // Process details follow. The next key names come from StringDecoder and are used as they
        // are.
        if (process.MainModule != null)
        {
            var mainModule = process.MainModule;
            d.AddIfNotEmpty("FileName", mainModule.FileName);
            d.AddIfNotEmpty("Version", mainModule.FileVersionInfo?.FileVersion);
        }
        if (process.StartInfo != null)
        {
            var processStartInfo = process.StartInfo;
            d.AddIfNotEmpty("Arguments", processStartInfo.Arguments);
            d.AddIfNotEmpty("UserName", processStartInfo.UserName);
            d.AddIfNotEmpty("WorkingDirectory", processStartInfo.WorkingDirectory);
            d.AddIfNotEmpty("Domain", processStartInfo.Domain);
        }
        d.AddIfNotEmpty("MainWindowTitle", process.MainWindowTitle);
        d.AddProperty("Responding", process.Responding);
        d.AddProperty("HandleCount", process.HandleCount);
        d.AddProperty("ThreadCount", process.Threads.Count);
        d.AddProperty("BasePriority", process.BasePriority);
        // Any exception in this block ends it early, so the later keys in it are missing while the
        // earlier ones stay. The memory figures below are still added.
        try
        {
            d.AddProperty("PriorityClass", process.PriorityClass);
            d.AddProperty("StartTime", process.StartTime);
            d.AddProperty("HasExited", process.HasExited);
            if (process.HasExited)
            {
                d.AddProperty("ExitCode", process.ExitCode);
                d.AddProperty("ExitTime", process.ExitTime);
            }
            d.AddProperty("TotalProcessorTime", process.TotalProcessorTime);
            d.AddProperty("UserProcessorTime", process.UserProcessorTime);
        }
        catch (Exception)
        {
        }
        d.AddProperty("PrivateMemorySize64", process.PrivateMemorySize64);
        d.AddProperty("WorkingSet64", process.WorkingSet64);
        d.AddProperty("PeakWorkingSet64", process.PeakWorkingSet64);
        d.AddProperty("PagedMemorySize64", process.PagedMemorySize64);
        d.AddProperty("PeakPagedMemorySize64", process.PeakPagedMemorySize64);
        d.AddProperty("VirtualMemorySize64", process.VirtualMemorySize64);
        d.AddProperty("PeakVirtualMemorySize64", process.PeakVirtualMemorySize64);
        // Modules are reported only when asked. The main module is skipped by matching base
        // addresses, and a module that throws while being read is left out without stopping the
        // loop.
        if (includeModules && (process.Modules != null))
        {
            var modules = process.Modules;
            var main = process.MainModule;
            var list = new List<JsonNode>();
            for (int i = 0; i < modules.Count; i++)
            {
                var self = modules[i];
                try
                {
                    if (self.BaseAddress != main?.BaseAddress)
                    {
                        list.Add(BuildModuleReport(self));
                    }
                }
                catch
                {
                }
            }
            d.AddProperty("Modules", list);
        }
        return d;
    }

    /// <summary>
    /// The base address is written as uppercase hex with a "0x" prefix. The version is added only
    /// when the file version information has one.
    /// </summary>
    public static JsonObject BuildModuleReport(ProcessModule module)
    {
        JsonObject d = new JsonObject();
        d.AddProperty("FileName", module.FileName);
        d.AddIfNotEmpty("Version", module.FileVersionInfo?.FileVersion);
        d.AddIfNotEmpty("Address", "0x" + module.BaseAddress.ToString("X"));
        return d;
    }
}
