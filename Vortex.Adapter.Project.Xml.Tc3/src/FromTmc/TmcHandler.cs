/*
 * Reads an XML module description and turns the entries under its DataTypes element into
 * ExternalType objects, then groups them into ExternalProject instances by namespace. Create loads
 * the file. Types is a lazy iterator that walks XDoc anew and yields new objects on every
 * enumeration. ExternalProjects enumerates Types once, caches the grouped projects and gives each
 * project the others as siblings. Entries with an EnumInfo child become enumerator types, those
 * with a SubItem child become function-block/struct types, and any other entry is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Serilog;

namespace Vortex.Adapter.Project.Xml.Tc3.FromTmc
{
    public class TmcHandler
    {
        /// <summary>
        /// Null until ExternalProjects is first read, except after a failed load, where Create
        /// presets it to an empty list.
        /// </summary>
        private IList<ExternalProject> _externalProjects;
        private TmcHandler(XDocument xdoc, string fileName, string rootProjectNamespace)
        {
            XDoc = xdoc;
            FileName = fileName;
            RootProjectNamespace = rootProjectNamespace;
        }
        
        /// <summary>
        /// Used only by Create's failed-load path.
        /// </summary>
        private TmcHandler()
        {
        }

        public XDocument XDoc { get; }
        public string FileName { get; }
        public string RootProjectNamespace { get; }
        
        
        /// <summary>
        /// A file that cannot be loaded only logs a warning with the file and the reason, and yields
        /// a handler with a null XDoc, no types and an empty project list.
        /// </summary>
        public static TmcHandler Create(string fileName, string rootProjectNamespace)
        {
            try
            {
                return new TmcHandler(XDocument.Load(fileName), fileName, rootProjectNamespace);
            }
            catch (Exception e)
            {
                Reporter.Instance.Logger.Warning("Unable to retrieve 'tmc' file '" + fileName + "' " + e.Message);
            }

            // On this path XDoc is null, so Types yields nothing.
            return new TmcHandler()
            {
                _externalProjects = new List<ExternalProject>()
            };
        }

        /// <summary>
        /// Made on first read: one project for each namespace of Types (the root project's for a
        /// type without one), named after it, and each handed the others.
        /// </summary>
        public IEnumerable<ExternalProject> ExternalProjects
        {
            get
            {
                if (_externalProjects == null)
                {
                    // With root "R" and types in namespaces "A", null and "A", this yields project
                    // "A" with two types and project "R" with one.
                    _externalProjects = Types.GroupBy(p => p.Namespace ?? RootProjectNamespace)
                        .Select(p => ExternalProject.Create(p.Key, p.Key, p.ToList())).ToList();
                    foreach (var externalProject in _externalProjects)
                    {
                        // Each project receives a new list excluding itself, compared by
                        // reference.
                        externalProject.InjectExternalProjects(_externalProjects.Where(p => p != externalProject).ToList());
                    }
                }

                return _externalProjects;
            }
        }

        public IEnumerable<ExternalType> Types
        {
            get
            {
                if (XDoc == null)
                {
                    yield break;
                }
                // Expects the root element TcModuleClass with a DataTypes child; if either is
                // missing, enumeration throws a NullReferenceException.
                var dataTypesElement = XDoc.Element("TcModuleClass").Element("DataTypes");

                foreach (var dataType in dataTypesElement.Elements())
                {
                    // EnumInfo is tested first, so an entry that has both EnumInfo and SubItem
                    // children is treated as an enumeration.
                    if (dataType.Elements().Any(p => p.Name == "EnumInfo"))
                    {
                        var typeName = dataType.Elements().Where(p => p.Name == "Name").FirstOrDefault();
                        var ns = typeName.Attribute("Namespace");
                        var baseType = dataType.Elements().Where(p => p.Name == "BaseType").FirstOrDefault();
                        // Each EnumInfo gives a (Text, Enum) pair used as enumerator name and
                        // value. A missing Text or Enum child throws during enumeration.
                        var enumerators = dataType.Elements().Where(p => p.Name == "EnumInfo")
                            .Select(p => (p.Element("Text").Value, p.Element("Enum").Value)).ToList();

                        // The enum's namespace is passed unchanged, so a null namespace reaches
                        // grouping, where it falls back to the root namespace.
                        yield return EnumeratorExternalType.Build().WithName(typeName.Value, ns?.Value)
                            .WithEnumerators(enumerators).WithBaseType(baseType?.Value);
                    }else if (dataType.Elements().Any(p => p.Name == "SubItem"))
                    {
                        var typeName = dataType.Elements().FirstOrDefault(p => p.Name == "Name");
                        var ns = typeName.Attribute("Namespace");
                        var extendingType = dataType.Elements().FirstOrDefault(p => p.Name == "ExtendsType");
                        var nsValue = ns?.Value;
                        // A namespace-less ST_LibVersion and any type in namespace "PLC" are both
                        // moved into the root project's namespace.
                        if (nsValue == null && typeName.Value == "ST_LibVersion")
                        {
                            nsValue = this.RootProjectNamespace;
                        }
                        if (nsValue == "PLC")
                        {
                            nsValue = this.RootProjectNamespace;
                        }

                        var properties = dataType.Elements().Where(p => p.Name == "SubItem");
                        List<(string, string)> members = new List<(string, string)>();
                        foreach (XElement xElement in properties)
                        {
                            // A member whose Type element has Namespace "Lib" and value "ST_X"
                            // becomes "Lib.ST_X"; without the attribute it stays "ST_X".
                            members.Add((xElement.Element("Name").Value,
                                xElement.Element("Type").Attribute("Namespace") != null
                                    ? $"{xElement.Element("Type").Attribute("Namespace").Value}.{xElement.Element("Type").Value}"
                                    : xElement.Element("Type").Value));
                        }

                        // Without an ExtendsType element, Extending stays null and the
                        // FUNCTION_BLOCK header gets no EXTENDS clause.
                        yield return FunctionBlockOrStructExternalType.Build().WithTypeName(typeName.Value, nsValue)
                            .WithMembers(members).WithExtendsType(extendingType?.Value);
                    }
                }
            }
        }
    }
}
