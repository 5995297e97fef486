/*
 * Maps elementary PLC type names such as "INT" or "WSTRING" to the Vortex connector types that
 * represent them, and turns those mappings into C# source text. A single shared instance is built
 * on first use. Its private constructor fills three lookup tables keyed by the same 24 type names,
 * plus lists of assembly locations, namespaces and interface names for the consuming code. Each
 * lookup method searches one table and throws when the name is not registered. The two
 * creation-expression methods call GetBuiltInOnLineType, so they fail the same way. No method here
 * adds to the tables after construction.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using Vortex.Connector;
using Vortex.Connector.ValueTypes;
using Vortex.Connector.ValueTypes.Online;
using Vortex.Connector.ValueTypes.Shadows;

namespace vortex.compiler.connector
{
    public class CodeSysConnectorAdapter : IConnectorAdapter
    {
        #region Create type declaration string
        private static CodeSysConnectorAdapter instance;
        public static CodeSysConnectorAdapter Instance
        {
            // Creates the instance on the first read and returns that same object on every later
            // read, so the constructor's tables are filled once.
            get { return instance = instance ?? new CodeSysConnectorAdapter(); }
        }
        /// <summary>
        /// Filled in the constructor with the Assembly.Location file paths of the assemblies that
        /// declare IConnector, IVortexObject and INotifyPropertyChanged.
        /// </summary>
        List<string> requiredReferences = new List<string>();
        public IEnumerable<string> RequiredNamespaces
        {
            get
            {
                return requiredNamespaces;
            }
        }
        public IEnumerable<string> RequiredReferences
        {
            get => requiredReferences;
        }
        List<string> requiredWpfReferences = new List<string>();
        public IEnumerable<string> RequiredWpfReferences
        {
            get => requiredWpfReferences;
        }
        /// <summary>
        /// Holds full type names (namespace included); the constructor adds only IVortexObject's.
        /// </summary>
        List<string> requiredBlockInterfaces = new List<string>();
        public IEnumerable<string> RequiredBlockInterfaces
        {
            get => requiredBlockInterfaces;
        }
        private List<string> requiredNamespaces = new List<string>();
        /// <summary>
        /// Maps each type name to its IOnline interface. Lookups compare keys with ==, which is
        /// case-sensitive, so "int" is not found where "INT" is.
        /// </summary>
        private Dictionary<string, Type> onlineProperties = new Dictionary<string, Type>();
        /// <summary>
        /// Maps each type name to its concrete Onliner class; the creation expressions and
        /// GetClrBaseType read from this table.
        /// </summary>
        private Dictionary<string, Type> onlinerProperties = new Dictionary<string, Type>();
        /// <summary>
        /// Maps each type name to its IShadow interface, read only by GetBuiltInShadowType.
        /// </summary>
        private Dictionary<string, Type> shadowProperties = new Dictionary<string, Type>();
        private CodeSysConnectorAdapter()
        {
            #region Metadata and library types                
            requiredReferences.AddRange(new[]
            {
                typeof(IConnector).Assembly.Location,
                typeof(IVortexObject).Assembly.Location,
                typeof(System.ComponentModel.INotifyPropertyChanged).Assembly.Location,
            });
            requiredNamespaces.AddRange(new[]
            {
                "Vortex.Connector",
                "Vortex.Connector.ValueTypes"
            });

            requiredBlockInterfaces.AddRange(new[]
            {
                typeof(IVortexObject).FullName
            });
            #endregion



            #region Basic Datatypes                       
            // Any name added here must also be added to the other two tables, because
            // GetClrBaseType checks one table and reads another. Dictionary.Add throws on a
            // repeated key, so a duplicate name makes construction fail.
            onlinerProperties.Add("BOOL", typeof(OnlinerBool));
            onlinerProperties.Add("BYTE", typeof(OnlinerByte));
            onlinerProperties.Add("WORD", typeof(OnlinerWord));
            onlinerProperties.Add("DWORD", typeof(OnlinerDWord));
            onlinerProperties.Add("USINT", typeof(OnlinerUSInt));
            onlinerProperties.Add("SINT", typeof(OnlinerSInt));
            onlinerProperties.Add("INT", typeof(OnlinerInt));
            onlinerProperties.Add("DINT", typeof(OnlinerDInt));
            onlinerProperties.Add("UINT", typeof(OnlinerUInt));
            onlinerProperties.Add("UDINT", typeof(OnlinerUDInt));
            onlinerProperties.Add("LINT", typeof(OnlinerLInt));
            onlinerProperties.Add("ULINT", typeof(OnlinerULInt));
            onlinerProperties.Add("LWORD", typeof(OnlinerLWord));
            onlinerProperties.Add("BIT", typeof(OnlinerBit));
            onlinerProperties.Add("REAL", typeof(OnlinerReal));
            onlinerProperties.Add("LREAL", typeof(OnlinerLReal));
            onlinerProperties.Add("TIME", typeof(OnlinerTime));
            onlinerProperties.Add("LTIME", typeof(OnlinerLTime));
            onlinerProperties.Add("DATE", typeof(OnlinerDate));
            onlinerProperties.Add("DT", typeof(OnlinerDateTime));
            // "DateTime" maps to the Date types, the same as "DATE", while "DT" maps to the
            // DateTime types; the other two tables repeat this pairing.
            onlinerProperties.Add("DateTime", typeof(OnlinerDate));
            onlinerProperties.Add("TOD", typeof(OnlinerTimeOfDay));
            onlinerProperties.Add("STRING", typeof(OnlinerString));
            onlinerProperties.Add("WSTRING", typeof(OnlinerWString));
           
            onlineProperties.Add("BOOL", typeof(IOnlineBool));
            onlineProperties.Add("BYTE", typeof(IOnlineByte));
            onlineProperties.Add("WORD", typeof(IOnlineWord));
            onlineProperties.Add("DWORD", typeof(IOnlineDWord));
            onlineProperties.Add("USINT", typeof(IOnlineUSInt));
            onlineProperties.Add("SINT", typeof(IOnlineSInt));
            onlineProperties.Add("INT", typeof(IOnlineInt));
            onlineProperties.Add("DINT", typeof(IOnlineDInt));
            onlineProperties.Add("UINT", typeof(IOnlineUInt));
            onlineProperties.Add("UDINT", typeof(IOnlineUDInt));
            onlineProperties.Add("LINT", typeof(IOnlineLInt));
            onlineProperties.Add("ULINT", typeof(IOnlineULInt));
            onlineProperties.Add("LWORD", typeof(IOnlineLWord));
            onlineProperties.Add("BIT", typeof(IOnlineBit));
            onlineProperties.Add("REAL", typeof(IOnlineReal));
            onlineProperties.Add("LREAL", typeof(IOnlineLReal));
            onlineProperties.Add("TIME", typeof(IOnlineTime));
            onlineProperties.Add("LTIME", typeof(IOnlineLTime));
            onlineProperties.Add("DATE", typeof(IOnlineDate));
            onlineProperties.Add("DT", typeof(IOnlineDateTime));
            onlineProperties.Add("DateTime", typeof(IOnlineDate));
            onlineProperties.Add("TOD", typeof(IOnlineTimeOfDay));
            onlineProperties.Add("STRING", typeof(IOnlineString));
            onlineProperties.Add("WSTRING", typeof(IOnlineWString));
            
            shadowProperties.Add("BOOL", typeof(IShadowBool));
            shadowProperties.Add("BYTE", typeof(IShadowByte));
            shadowProperties.Add("WORD", typeof(IShadowWord));
            shadowProperties.Add("DWORD", typeof(IShadowDWord));
            shadowProperties.Add("USINT", typeof(IShadowUSInt));
            shadowProperties.Add("SINT", typeof(IShadowSInt));
            shadowProperties.Add("INT", typeof(IShadowInt));
            shadowProperties.Add("DINT", typeof(IShadowDInt));
            shadowProperties.Add("UINT", typeof(IShadowUInt));
            shadowProperties.Add("UDINT", typeof(IShadowUDInt));
            shadowProperties.Add("LINT", typeof(IShadowLInt));
            shadowProperties.Add("ULINT", typeof(IShadowULInt));
            shadowProperties.Add("LWORD", typeof(IShadowLWord));
            shadowProperties.Add("BIT", typeof(IShadowBit));
            shadowProperties.Add("REAL", typeof(IShadowReal));
            shadowProperties.Add("LREAL", typeof(IShadowLReal));
            shadowProperties.Add("TIME", typeof(IShadowTime));
            shadowProperties.Add("LTIME", typeof(IShadowLTime));
            shadowProperties.Add("DATE", typeof(IShadowDate));
            shadowProperties.Add("DT", typeof(IShadowDateTime));
            shadowProperties.Add("DateTime", typeof(IShadowDate));
            shadowProperties.Add("TOD", typeof(IShadowTimeOfDay));
            shadowProperties.Add("STRING", typeof(IShadowString));
            shadowProperties.Add("WSTRING", typeof(IShadowWString));
            #endregion
        }
        #endregion
        #region Online type

        public Type GetBuiltInOnLineType(string type)
        {
            // Scans a list copy of the table instead of using the dictionary's keyed lookup, and
            // copies it twice when the name exists. An unknown name, or null, matches no key and
            // throws System.Exception; the message names the class, the method and the requested
            // type.
            var item = onlinerProperties.ToList().Exists(kvp => kvp.Key == type) ?
                    onlinerProperties.ToList().First(kvp => kvp.Key == type)
                    : throw new Exception(nameof(CodeSysConnectorAdapter) + "::" + nameof(GetBuiltInOnLineType)
                        + "Cannot find registered type for:'" + type + "'");
            return item.Value;
        }
        /// <summary>
        /// Returns the IShadow interface for the name, with the same scan and the same failure on
        /// an unknown name.
        /// </summary>
        public Type GetBuiltInShadowType(string type)
        {
            var item = shadowProperties.ToList().Exists(kvp => kvp.Key == type) ?
                shadowProperties.ToList().First(kvp => kvp.Key == type)
                : throw new Exception(nameof(CodeSysConnectorAdapter) + "::" + nameof(GetBuiltInShadowType)
                    + "Cannot find registered type for:'" + type + "'");
            return item.Value;
        }

        /// <summary>
        /// Returns the IOnline interface for the name, with the same scan and the same failure on
        /// an unknown name.
        /// </summary>
        public Type GetBuiltInInterface(string type)
        {
            var item = onlineProperties.ToList().Exists(kvp => kvp.Key == type)
                ? onlineProperties.ToList().First(kvp => kvp.Key == type)
             : throw new Exception(nameof(CodeSysConnectorAdapter) + "::" + nameof(GetBuiltInInterface)
                 + "Cannot find registered type for:'" + type + "'");
            return item.Value;
        }

        public Type GetClrBaseType(string type)
        {
            // Existence is tested in onlineProperties but the value is read from
            // onlinerProperties. This works only because the constructor gives both tables the
            // same keys.
            var item = onlineProperties.ToList().Exists(kvp => kvp.Key == type)
                ? onlinerProperties.ToList().First(kvp => kvp.Key == type)
             : throw new Exception(nameof(CodeSysConnectorAdapter) + "::" + nameof(GetClrBaseType)
                 + "Cannot find registered type for:'" + type + "'");
            // Returns the base class of the concrete Onliner type, not the Onliner type itself.
            return item.Value.BaseType;
        }

        /// <summary>
        /// "INT" gives "new Vortex.Connector.ValueTypes.OnlinerInt()".
        /// </summary>
        public string GetValueTypeParameterlessCreationExpression(string type)
        {
            // FullName includes the namespace, so the generated text needs no using directive to
            // resolve. An unregistered type throws before any text is built.
            return $"new {GetBuiltInOnLineType(type).FullName}()";
        }

        /// <summary>
        /// The Onliner of the type made with its readable name and its identifier.
        /// </summary>
        public string GetValueTypeCreationExpression(string type, string humanReadable, string identifier)
        {
            // For "INT", "Speed" and "a.b" this yields new
            // Vortex.Connector.ValueTypes.OnlinerInt(@"Speed", @"a.b"). Both values are inserted
            // as-is into verbatim literals, so backslashes stay literal and a double quote inside
            // a value ends the literal early.
            return $"new {GetBuiltInOnLineType(type).FullName}(@\"{humanReadable}\", @\"{identifier}\")";
        }
        #endregion
    }
}
