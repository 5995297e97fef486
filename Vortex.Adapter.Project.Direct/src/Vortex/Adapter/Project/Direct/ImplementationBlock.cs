/*
 * Turns an imported PLC object's methods and properties into text blocks. Each block starts with a
 * header naming the namespace and the block, and the raw implementation text is exposed
 * separately.
 */
namespace Vortex.Adapter.Project.Direct
{
    using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;

    public class ImplementationBlock : DeclarationBlock, IImplementationBlock
    {
        private readonly ITcPlcImplementation Implementation;

        private string @namespace;

        public System.Collections.Generic.IEnumerable<Method> Methods { get; private set; } = new System.Collections.Generic.List<Method>();

        public System.Collections.Generic.IEnumerable<Property> Properties { get; private set; } = new System.Collections.Generic.List<Property>();

        public string ImplementationText
        {
            get
            {
                // Returns empty text when there is no implementation item or reading it throws, so
                // callers never get null.
                try { return (Implementation != null && Implementation.Implementation != null) ? Implementation.Implementation : string.Empty; }
                catch (System.Exception) { return string.Empty; }
            }
        }

        public ImplementationBlock(ITcPlcImplementation item,string @namespace) : base (item, @namespace)
        {
            // The namespace is stored before collecting because every method and property header
            // embeds it. Name comes from the base block, which the base constructor has already
            // set up.
            this.@namespace = @namespace;
            this.CollectMethods(item.Method);
            this.CollectProperties(item.Property);
            Implementation = item;
            DeclarationText = DeclarationText ?? "";
        }

        /// <summary>
        /// Leaves Methods and Properties as empty lists and the implementation unset, so
        /// ImplementationText yields empty text.
        /// </summary>
        public ImplementationBlock()
        {
        }


        private void CollectMethods(TcPlcObjectPouMethod[] methods)
        {
            // A null array keeps the empty list from the initializer, so Methods is not left null.
            if (methods == null) return;
            var mts = new System.Collections.Generic.List<Method>();
            foreach (var method in methods)
            {
                // For namespace "A" and block "FB1", the declaration becomes a newline, "[NS : 'A'
                // NAME : 'FB1']", a newline, the method declaration and a closing newline. The
                // implementation is the declaration followed by the body item.
                mts.Add(new Method()
                {
                    BlockName = this.Name,
                    MethodName = method.Name,
                    Declaration = $"\n[NS : '{@namespace}' NAME : '{this.Name}']\n{method.Declaration}\n",
                    Implementation = $"{method.Declaration}\n{method.Implementation.Item}"
                });
            }

            this.Methods = mts;
        }

        private void CollectProperties(PropertyType[] properties)
        {
            if (properties == null) return;

            var pts = new System.Collections.Generic.List<Property>();
            foreach (var prop in properties)
            {
                Property p= new Property()
                {
                    BlockName = this.Name,
                    PropertyName = prop.Name
                };
                p.Declaration = $"[NS : '{@namespace}' NAME : '{this.Name}']\n{prop.Declaration}";

                // Accessor text is the header, then the property declaration, then the body
                // wrapped between //~ markers. A missing accessor leaves its text unset.
                if (prop.Get != null)
                {
                    p.GetImplementation = $"[NS : '{@namespace}' NAME : '{this.Name}']\n{prop.Declaration}\n//~{prop.Get.Implementation}//~";
                }

                if (prop.Set != null)
                {
                    p.SetImplementation = $"[NS : '{@namespace}' NAME : '{this.Name}']\n{prop.Declaration}\n//~{prop.Set.Implementation}//~";
                }
                pts.Add(p); 
               
            }

            this.Properties = pts;
        }
    }
}
