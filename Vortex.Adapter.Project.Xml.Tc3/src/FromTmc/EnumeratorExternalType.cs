/*
 * Holds an enumeration type described outside the project and renders it as an IEC 61131-3
 * structured-text `TYPE ... END_TYPE` declaration. Instances come only from Build and are filled
 * by chaining WithName, WithEnumerators and WithBaseType, each of which returns the same object.
 * EmitDeclarations reads whatever the chain set, so WithEnumerators must run first or its loop
 * meets a null sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Vortex.Adapter.Project.Xml.Tc3.FromTmc
{
    
    public class EnumeratorExternalType : ExternalType
    {
        private EnumeratorExternalType()
        {
        }

        /// <summary>
        /// A null BaseType leaves the closing parenthesis bare.
        /// </summary>
        public string BaseType { get; private set; }
        public override string EmitDeclarations()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine($"TYPE {this.TypeName} :");
            builder.AppendLine("(");
            // A running count gives every enumerator except the last a trailing comma. For three
            // pairs, the first two lines end with "," and the third with a plain newline.
            int enumCount = 0;
            foreach (var e in this.Enumerators)
            {
                enumCount++;
                builder.Append($"\t{e.Item1} := {e.Item2}");
                if (enumCount < this.Enumerators.Count())
                    builder.AppendLine(",");
                else
                    builder.AppendLine();
            }
            builder.Append(")");
            // With a base type, a pair ("A","1") and base INT gives "\tA := 1", then ")INT;" on
            // one line, then END_TYPE; with no base type the closing line is ");".
            if (this.BaseType != null)
            {
                builder.Append($"{this.BaseType}");
            }
            builder.AppendLine(";");
            builder.Append($"END_TYPE");

            return builder.ToString();
        }

        public static EnumeratorExternalType Build()
        {
            return new EnumeratorExternalType();
        }

        /// <summary>
        /// Each pair is (name, value) and is written as "name := value".
        /// </summary>
        public IEnumerable<(string, string)> Enumerators { get; private set; }
        
        /// <summary>
        /// The namespace may be null; ExternalProject grouping later maps a null namespace to the
        /// root project's.
        /// </summary>
        public EnumeratorExternalType WithName(string enumName, string @namespace)
        {
            this.TypeName = enumName;
            this.Namespace = @namespace;
            return this;
        }

        public EnumeratorExternalType WithEnumerators(IEnumerable<(string, string)> enumerators)
        {
            this.Enumerators = enumerators;
            return this;
        }

        public EnumeratorExternalType WithBaseType(string baseType)
        {
            this.BaseType = baseType;
            return this;
        }
    }
}
