using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Coding;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Compiler.VSolution.Config
{
    /// <summary>
    /// The attribute directives (-d, e.g. "wpf+clr": the kinds of attribute the generated types
    /// carry), one entry per builder, keyed by the builder's full type name.
    /// </summary>
    public class TypeAttributesContainer
    {
        public TypeAttributesContainer(string directives)
        {
            Directives = (directives ?? string.Empty).Split('+').Select(d => d.Trim()).Where(d => d.Length > 0).ToList();
            foreach (var builder in new[] { typeof(BuilderOnliner), typeof(BuilderOnlinerInterface), typeof(BuilderShadowerInterface), typeof(BuilderPlainer) })
            {
                AttributesDictionary.Add(builder.FullName, new TypeAttributes(Directives));
            }
        }

        public IEnumerable<string> Directives { get; }

        public Dictionary<string, TypeAttributes> AttributesDictionary { get; } = new Dictionary<string, TypeAttributes>();
    }

    /// <summary>
    /// The attributes one builder puts on the generated types, by the type's full name.
    /// </summary>
    public class TypeAttributes
    {
        private readonly IEnumerable<string> directives;

        public TypeAttributes(IEnumerable<string> directives)
        {
            this.directives = directives;
        }

        /// <summary>
        /// The clr attributes of the type's declaration, while the directives include "clr"; a
        /// type that is not among the solution's parsed types has none.
        /// </summary>
        public IEnumerable<AstClrAttribute> GetAttributes(string typeFullName)
        {
            if (!directives.Contains("clr"))
                return Enumerable.Empty<AstClrAttribute>();

            return Solution.Projects.SelectMany(p => p.Types)
                .FirstOrDefault(t => t.FullName == typeFullName)?.AstNode?.ClrAttributes
                ?? Enumerable.Empty<AstClrAttribute>();
        }
    }
}
