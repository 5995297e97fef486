/*
 * Defines the shared base for PLC types described outside the project, which carries a name and an
 * optional namespace and makes each subclass render its own declaration text. It also defines the
 * function-block/struct subclass, which is built like the enumerator type: Build, then chained
 * With calls, then EmitDeclarations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Vortex.Adapter.Project.Xml.Tc3.FromTmc
{
    /// <summary>
    /// The setters are protected, so only a subclass's builder methods fill TypeName and Namespace.
    /// </summary>
    public abstract class ExternalType
    {
        public string TypeName { get; protected set; }
        public string Namespace { get; protected set; }

        protected ExternalType()
        {

        }
        public abstract string EmitDeclarations();
    }

    public class FunctionBlockOrStructExternalType : ExternalType
    {
        private FunctionBlockOrStructExternalType()
        {

        }
        public string Extending { get; private set; }

        public static FunctionBlockOrStructExternalType Build()
        {
            return new FunctionBlockOrStructExternalType();
        }
        
        /// <summary>
        /// DataType may already be namespace-qualified, as in "Lib.ST_X", when TmcHandler found a
        /// namespace on the member's type.
        /// </summary>
        public IEnumerable<(string Name, string DataType)> Members { get; private set; }

        public FunctionBlockOrStructExternalType WithTypeName(string typeName, string @namespace)
        {
            this.TypeName = typeName;
            this.Namespace = @namespace;
            return this;
        }

        public FunctionBlockOrStructExternalType WithExtendsType(string extendingType)
        {
            this.Extending = extendingType;
            return this;
        }

        public FunctionBlockOrStructExternalType WithMembers(IEnumerable<(string Name, string DataType)> members)
        {
            this.Members = members;
            return this;
        }

        /// <summary>
        /// With TypeName "FB_A", Extending "FB_B" and member ("x", "INT"), the output is the
        /// attribute line, "FUNCTION_BLOCK FB_A EXTENDS FB_B", "VAR", "\tx : INT;" and "END_VAR".
        /// Without Extending, the header keeps a trailing space after the name.
        /// </summary>
        public override string EmitDeclarations()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("{attribute clr [IgnoreReflection()]}");
            builder.Append($"FUNCTION_BLOCK {this.TypeName} ");
            if (this.Extending != null)
            {
                builder.Append($"EXTENDS {Extending}");
            }
            builder.AppendLine();
            builder.AppendLine("VAR");
            // Members must have been set through WithMembers; a null sequence fails here.
            foreach (var t in Members)
            {
                builder.AppendLine($"\t{t.Name} : {t.DataType};");
            }
            builder.AppendLine("END_VAR");

            return builder.ToString();
        }
    }
}
