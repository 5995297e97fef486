using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace vortex.compiler.Coding
{
    /// <summary>
    /// The builders read and write their member and base lists through these; members of every
    /// kind go into the one property and method list.
    /// </summary>
    public partial class BuilderCSharpBase
    {
        internal SyntaxList<MemberDeclarationSyntax> ConstructMembers() => propertiesMethodsMembers;

        internal void ConstructMembers(SyntaxList<MemberDeclarationSyntax> members) => propertiesMethodsMembers = members;

        internal SyntaxList<MemberDeclarationSyntax> GetMembers() => propertiesMethodsMembers;

        internal void SetMembers(SyntaxList<MemberDeclarationSyntax> members) => propertiesMethodsMembers = members;

        internal void AddMember(MemberDeclarationSyntax member) => AddPropertyMethodMembers(member);

        internal SyntaxList<MemberDeclarationSyntax> MemberMethods => propertiesMethodsMembers;

        /// <summary>
        /// Takes the whole list: callers pass the current methods with theirs added.
        /// </summary>
        internal void AddMethods(SyntaxList<MemberDeclarationSyntax> methods) => propertiesMethodsMembers = methods;

        internal void AddMethod(MemberDeclarationSyntax method) => AddPropertyMethodMembers(method);

        /// <summary>
        /// Appends to the base types the declaration gets.
        /// </summary>
        internal void SetBaseList(SeparatedSyntaxList<BaseTypeSyntax> baseTypes) => AddBaseTypes(baseTypes);

        internal void AddInterfacesList(SeparatedSyntaxList<BaseTypeSyntax> interfaces) => AddBaseTypes(interfaces);

        /// <summary>
        /// True when the builder already declares a property of that name, an added one included.
        /// </summary>
        internal bool CheckAndDeclare(string memberName) => HasPropertyMethod(memberName);

        /// <summary>
        /// The base list of a declaration; none when empty.
        /// </summary>
        protected BaseListSyntax CreateBaseList(SeparatedSyntaxList<BaseTypeSyntax> baseTypes) =>
            baseTypes.Count == 0 ? null : Microsoft.CodeAnalysis.CSharp.SyntaxFactory.BaseList(baseTypes);

        /// <summary>
        /// The named generated type of the block's base, e.g. its plain class; none when the base is
        /// not known.
        /// </summary>
        protected SeparatedSyntaxList<BaseTypeSyntax> ExtendedBaseType(System.Func<Parser.Ast.AstQualifiedIdentifier, string> typeName) =>
            AstConstructible.IsExtendedByKnownType
                ? default(SeparatedSyntaxList<BaseTypeSyntax>).Add(Microsoft.CodeAnalysis.CSharp.SyntaxFactory.SimpleBaseType(
                    Microsoft.CodeAnalysis.CSharp.SyntaxFactory.ParseTypeName(typeName(AstConstructible.Extends.Reference))))
                : default(SeparatedSyntaxList<BaseTypeSyntax>);
    }
}
