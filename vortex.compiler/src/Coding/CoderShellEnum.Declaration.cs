/*
 * Builds the generated public enum for a type from the enum members collected earlier, with its
 * library descriptor attributes.
 */
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using vortex.compiler.Compiler;

namespace vortex.compiler.Coding
{
    public partial class CoderShellEnum
    {
        /// <summary>
        /// "public enum Name { ... }" from the members collected, with the library descriptors.
        /// </summary>
        public void CreateTypeDeclaration(VComplexType vtype)
        {
            // This runs first because Attributes is copied into the declaration with ToArray
            // below, so attributes added afterwards would not appear.
            AddMetaLibraryDescriptors(vtype);
            TypeDeclaration = SyntaxFactory.EnumDeclaration(vtype.TypeName)
                .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                .WithMembers(_enumMembers)
                .AddAttributeLists(Attributes.ToArray());
        }
    }
}
