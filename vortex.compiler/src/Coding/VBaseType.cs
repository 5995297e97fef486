/*
 * Serves as a registry of built-in base type names. The first read of Instance creates the
 * singleton and fills a static list with one VBaseType per name. GetBaseType looks entries up in
 * that list by name. Every entry reports Base complexity and needs no parsing. Its attributes are
 * looked up in the solution configuration.
 */
using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Compiler;
using vortex.compiler.Compiler.VSolution;
using vortex.compiler.Compiler.VSolution.Config;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Connector;

namespace vortex.compiler.Coding
{
    public class VBaseType : IVTypeInfo
    {
        /// <summary>
        /// The singleton's own TypeName stays null: it is a lookup entry point and is not itself
        /// one of the listed types.
        /// </summary>
        static VBaseType instance;

        public TypeComplexityEnum TypeComplexity => TypeComplexityEnum.Base;

        /// <summary>
        /// Shared by all instances and filled only by the Instance getter, so it is empty until
        /// Instance has been read.
        /// </summary>
        static List<VBaseType> _all = new List<VBaseType>();

        VBaseType()
        {
        }

        static void AddNow(string typeName)
        {
            _all.Add(new VBaseType() { TypeName = typeName });
        }

        IEnumerable<VBaseType> All()
        {
            return _all;
        }

        public IVTypeInfo GetBaseType(string name)
        {
            // The match is exact and case-sensitive, so "Int" does not match "int". First throws
            // InvalidOperationException when no entry matches.
            return All().First(p => p.TypeName == name);
        }

        public void ParseAndCompile()
        {
        }

        public IEnumerable<AstClrAttribute> TypeAttributes(System.Type builderType)
        {
            // Looked up by the builder's full type name, then filtered by this type's name.
            return Solution.Config.TypeAttributesContainer.AttributesDictionary[builderType.FullName].GetAttributes(TypeName);
        }

        public string DefaultNamespace => string.Empty;

        public static VBaseType Instance
        {
            get
            {
                // Only the first read fills the list; later reads return the same object without
                // adding duplicates.
                if (instance == null)
                {
                    instance = new VBaseType();
                    AddNow(@"ushort");
                    AddNow(@"short");
                    AddNow("uint");
                    AddNow(@"int");
                    AddNow(@"ulong");
                    AddNow(@"long");
                    AddNow(@"bool");
                    AddNow(@"char");
                    AddNow(@"double");
                    AddNow(@"float");
                    AddNow(@"string");
                    AddNow(@"object");
                    AddNow(@"byte");
                    AddNow(@"sbyte");
                    AddNow(@"decimal");
                    AddNow(@"DateTime");
                    AddNow(@"DateTimeSpan");
                    AddNow(@"void");
                    AddNow(@"global");
                }
                return instance;
            }
        }

        public KnowableEnum Knowable
        {
            get
            {
                return knowable;
            }
        }

        string name;

        KnowableEnum knowable;

        public string TypeName
        {
            get
            {
                return name;
            }

            private set
            {
                name = value;
            }
        }
    }
}
