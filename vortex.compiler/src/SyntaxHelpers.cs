using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using vortex.compiler.Compiler;
using vortex.compiler.Coding;
using vortex.compiler.Parser.Ast;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler
{
    public static partial class SyntaxHelpers
    {
        /// <summary>
        /// Returns raw text, not syntax: using lines, then a namespace header and a sealed partial
        /// class header. Both braces are opened and never closed here, so the caller has to append
        /// the two closing braces. Splitting on "Properties" removes that word, and each kept piece
        /// gets it back as a suffix: "Foo.Properties" splits into "Foo." and "", which gives the
        /// single line "using Foo.Properties;".
        /// </summary>
        internal static string ManageNamespaceAndType(string namespaceQualifiedName, VComplexType propertyType)
        {
            // A null name produces no usings and no namespace or class header.
            if (namespaceQualifiedName == null)
            {
                return string.Empty;
            }
            
            var splitUsings = namespaceQualifiedName.Split(new[] {"Properties"}, StringSplitOptions.None);

            var sb = new StringBuilder();
            sb.AppendLine();

            // Trim is only used for the test, so pieces that are empty or whitespace are dropped,
            // while kept pieces keep their surrounding spaces in the output.
            foreach (var property in splitUsings.Where(property => property.Trim() != string.Empty))
            {
                sb.Append($"using {property}Properties;\n");
            }
            
            sb.Append($"namespace {propertyType.DefaultNamespace}\n {{");
            sb.Append($"public sealed partial class  {propertyType.TypeName} \n {{");

            return sb.ToString();
        }

        /// <summary>
        /// Each dot-separated segment becomes its own using line, so "A.B" gives "using A;" and
        /// "using B;" rather than "using A.B;".
        /// </summary>
        internal static string ManageNamespace(string namespaceQualifiedName, AstVarDeclaration varDeclaration)
        {
            if (namespaceQualifiedName == null)
            {
                return string.Empty;
            }
            
            
            var splitUsings = namespaceQualifiedName.Split(new[] {"."}, StringSplitOptions.None);

            var sb = new StringBuilder();
            sb.AppendLine();

            foreach (var segment in splitUsings.Where(segment => segment.Trim() != string.Empty))
            {
                sb.Append($"using {segment};\n");
            }

            // Without a variable type, only the using lines are returned.
            if (varDeclaration.VarType == null)
            {
                return sb.ToString();
                
            }

            // Array declarations wrap the PLC type name in VortexArray<> instead of using it
            // directly.
            if (varDeclaration.IsArray)
            {
                sb.Append($"e VortexArray<{varDeclaration.VarType.PlcTypeName}>");
                return sb.ToString();
            }
            
            sb.Append($"e {varDeclaration.VarType.PlcTypeName}");
            return sb.ToString();

        }

        /// <summary>
        /// Same splitting as the overload above, but the result holds only the using lines.
        /// </summary>
        internal static string ManageNamespace(string namespaceQualifiedName)
        {
            if (namespaceQualifiedName == null)
            {
                return string.Empty;
            }

            var splitUsings = namespaceQualifiedName.Split(new[] { "." }, StringSplitOptions.None);

            var sb = new StringBuilder();
            sb.AppendLine();

            foreach (var segment in splitUsings.Where(segment => segment.Trim() != string.Empty))
            {
                sb.Append($"using {segment};\n");
            }

            return sb.ToString();


        }

        /// <summary>
        /// For example, "speed" becomes "_speed". The construct helpers below assign to this name,
        /// so generated fields must be declared with it.
        /// </summary>
        public static string MakePrivateIdentifier(string identifier)
        {
            return $"_{identifier}";
        }

        /// <summary>
        /// Parses a one-parameter list whose parameter is named instance and typed by
        /// TypeHelper.BaseVortexerObjectInterface.
        /// </summary>
        public static ParameterListSyntax GetOnlineConstructorParameters() => SyntaxFactory.ParseParameterList($"({TypeHelper.BaseVortexerObjectInterface} instance)");

        /// <summary>
        /// Starts at attachedType and follows VTypeExtended upward, returning true at the first
        /// type whose AST declares the added property. For a chain A extends B extends C with the
        /// property on B, A is checked and then B returns true. The exists argument is returned
        /// unchanged when the start type is null or is not known from source.
        /// </summary>
        public static bool AddedAttributeMemberExists(VComplexType attachedType, AstAddPropertyAttribute attribute, bool exists = false)
        {
            var type = attachedType;
            while (true)
            {
                if (type == null) return exists;

                // Each type is parsed and compiled before its Knowable and AstNode are read.
                type.ParseAndCompile();

                // A type not known from source ends the walk. Because a match returns at once,
                // exists is false here unless the first type already stops the loop, in which case
                // the caller's value is returned.
                if (type.Knowable != KnowableEnum.Source) break;

                exists = type.AstNode.AddedPropertyExists(attribute.AddedPropertyName);
                if (exists)
                {
                    return true;
                }

                type = type.AstNode.VTypeExtended;

            }

            return exists;

        }


        
        /// <summary>
        /// No modifier is added, so the field gets C#'s default private accessibility.
        /// ParseTypeName accepts qualified and generic type text as well as simple names.
        /// </summary>
        public static FieldDeclarationSyntax GetPrivateField(string fieldName, string type)
        {
            var typeSyntax =  SyntaxFactory.ParseTypeName(type);
            
            return SyntaxFactory.FieldDeclaration(SyntaxFactory.VariableDeclaration(typeSyntax,
                SyntaxFactory.SeparatedList(new[] { SyntaxFactory.VariableDeclarator(SyntaxFactory.Identifier(fieldName)) })));
        }

        /// <summary>
        /// Same declaration as GetPrivateField, with an explicit protected modifier added.
        /// </summary>
        public static FieldDeclarationSyntax GetProtectedField(string fieldName, string type)
        {
            var typeSyntax =  SyntaxFactory.ParseTypeName(type);
            return SyntaxFactory.FieldDeclaration(SyntaxFactory.VariableDeclaration(typeSyntax,
                    SyntaxFactory.SeparatedList(new[] { SyntaxFactory.VariableDeclarator(SyntaxFactory.Identifier(fieldName)) })))
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword));
        }



        

        /// <summary>
        /// If no SyntaxFactory.Literal overload matches the runtime type of value, dynamic binding
        /// throws at runtime.
        /// </summary>
        public static ExpressionStatementSyntax CreateAssignValueExpression(string variableIdentifier, object value) => SyntaxFactory.ExpressionStatement(
            SyntaxFactory.AssignmentExpression(
                SyntaxKind.SimpleAssignmentExpression,
                SyntaxFactory.IdentifierName(variableIdentifier),
                //(dynamic) here is necessary and not local var because of the early bind with value argument
                SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression, SyntaxFactory.Literal((dynamic)value))));

        /// <summary>
        /// The property type is the CLR runtime type name of the added value, so a boxed 5 gives a
        /// public System.Int32 auto-property with get and set.
        /// </summary>
        public static PropertyDeclarationSyntax PublicPropertyFactory(AstAddPropertyAttribute member)
        {
            return SyntaxFactory
                .PropertyDeclaration(SyntaxFactory.ParseTypeName(member.AddedPropertyValue.GetType().ToString()), member.AddedPropertyName)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword))
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)));
            
        }


        /// <summary>
        /// Private auto-property with get and set. The type text is parsed, so any valid C# type
        /// name is accepted.
        /// </summary>
        public static PropertyDeclarationSyntax CreatePrivateProperty(string name, string type)
        {
            return SyntaxFactory
                .PropertyDeclaration(SyntaxFactory.ParseTypeName(type), name)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PrivateKeyword))
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)));

        }

        /// <summary>
        /// Same as CreatePrivateProperty, with the protected modifier instead.
        /// </summary>
        public static PropertyDeclarationSyntax CreateProtectedProperty(string name, string type)
        {
            return SyntaxFactory
                .PropertyDeclaration(SyntaxFactory.ParseTypeName(type), name)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword))
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)));

        }

        /// <summary>
        /// The type name is used as both the property type and the property name: a type Motor
        /// gives public Motor Motor { get; set; }.
        /// </summary>
        public static PropertyDeclarationSyntax PublicPropertyFactory(VComplexType member)
        {
            return SyntaxFactory
                .PropertyDeclaration(SyntaxFactory.ParseTypeName(member.TypeName), member.TypeName)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword))
                .AddAccessorListAccessors(
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)));

        }

        

        /// <summary>
        /// Produces get-only property signatures with no modifiers, as interface members, one for
        /// each added-property attribute that no ancestor already declares. A null attribute
        /// collection yields an empty list.
        /// </summary>
        public static IEnumerable<MemberDeclarationSyntax> CreateAddedPropertiesInterface(AstConstructibleBlockNode block)
        {
            var properties = new List<MemberDeclarationSyntax>();

            if (block.AddPropertyAttributes == null)
            {
                return properties;
            }

            foreach (var item in block.AddPropertyAttributes)
            {
                // The search starts at the parent type, not at the block itself, so only
                // properties that an ancestor already declares are skipped.
                var memberExists = AddedAttributeMemberExists(block.GetVType().AstNode.VTypeExtended, item, false);

                if (memberExists)
                {
                    continue;
                }

                // As in PublicPropertyFactory, the member type is the runtime type name of the
                // added value.
                properties.Add(SyntaxFactory
                    .PropertyDeclaration(SyntaxFactory.ParseTypeName(item.AddedPropertyValue.GetType().ToString()), item.AddedPropertyName)
                    .AddAccessorListAccessors((SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration)).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken))));



            }

            return properties;
        }

        

        /// <summary>
        /// All attributes go into one bracketed list, for example [A(1), B("x")]. Argument text is
        /// parsed as an expression exactly as written. An attribute without arguments still gets an
        /// empty "()" list.
        /// </summary>
        public static AttributeListSyntax CreateAttributeSyntax(IEnumerable<AstClrAttribute> attributes)
        {
            var list = default(SeparatedSyntaxList<AttributeSyntax>);

            foreach (var item in attributes)
            {
                var attributeArg = default(SeparatedSyntaxList<AttributeArgumentSyntax>);
                foreach (var attributeArgument in item.AttributeArguments)
                {
                    attributeArg = attributeArg.Add(SyntaxFactory.AttributeArgument(SyntaxFactory.ParseExpression(attributeArgument.AttributeValue)));
                }

                var attributeArgumentList = SyntaxFactory.AttributeArgumentList(attributeArg);

                list = list.Add(SyntaxFactory.Attribute(SyntaxFactory.ParseName(item.AttributeIdentifier.FullyQualified)).WithArgumentList(attributeArgumentList));

            }

            return SyntaxFactory.AttributeList(list);
        }

        /// <summary>
        /// Composed types are assigned new OnlinerTypeName(). Other types are assigned whatever
        /// creation expression the connector adapter returns for the built-in type name, parsed as
        /// an expression.
        /// </summary>
        public static ExpressionStatementSyntax CreateParameterlessConstruct(AstVarDeclaration member) => member.VarType.IsComposed ?
            SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.Identifier)), SyntaxFactory.Token(SyntaxKind.EqualsToken), SyntaxFactory.ObjectCreationExpression(SyntaxFactory.IdentifierName(member.VarType.OnlinerTypeName), SyntaxFactory.ArgumentList(), null)))
            : SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.Identifier)), SyntaxFactory.ParseExpression($"{Adapters.Connector.GetValueTypeParameterlessCreationExpression(member.VarType.BuiltInTypeName)}")));

        /// <summary>
        /// Always emits a new-object assignment to the private field, using the given type name
        /// instead of one derived from the declaration.
        /// </summary>
        public static ExpressionStatementSyntax CreateParameterlessConstruct(AstVarDeclaration member, string typeName) =>
            SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.Identifier)), SyntaxFactory.Token(SyntaxKind.EqualsToken), SyntaxFactory.ObjectCreationExpression(SyntaxFactory.IdentifierName(typeName), SyntaxFactory.ArgumentList(), null)));

        /// <summary>
        /// Assigns new TypeName() to the field named _TypeName, which matches the naming in
        /// PublicPropertyFactory(VComplexType).
        /// </summary>
        public static ExpressionStatementSyntax ParameterlessConstructFactory(VComplexType member) => SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.TypeName)), SyntaxFactory.Token(SyntaxKind.EqualsToken), SyntaxFactory.ObjectCreationExpression(SyntaxFactory.IdentifierName(member.TypeName), SyntaxFactory.ArgumentList(), null)));

        /// <summary>
        /// Passes the human-readable text and the identifier as verbatim string arguments, either
        /// to the onliner constructor (composed types) or to the adapter's value-type creation
        /// expression.
        /// </summary>
        public static ExpressionStatementSyntax CreateMemberConstruct(AstVarDeclaration member)
        {
            var param = SyntaxFactory.ParseArgumentList($"(@\"{member.GetHumanReadable()}\", @\"{member.Identifier}\")");

            if (member.VarType.IsComposed)
            {
                return SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.Identifier)), SyntaxFactory.Token(SyntaxKind.EqualsToken), SyntaxFactory.ObjectCreationExpression(SyntaxFactory.IdentifierName(member.VarType.OnlinerTypeName), param, null)));
            }

            return SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(MakePrivateIdentifier(member.Identifier)), SyntaxFactory.ParseExpression(Adapters.Connector.GetValueTypeCreationExpression(member.VarType.BuiltInTypeName, member.GetHumanReadable(), member.Identifier))));


        }




        /// <summary>
        /// Builds the base-type list. A block that is not extended gets only the adapter
        /// interfaces. A block extended by a known type gets that parent type first, then the
        /// adapter interfaces, because C# requires a base class to lead the list.
        /// </summary>
        public static SeparatedSyntaxList<BaseTypeSyntax> CreateExtendBlockWithAdapterInterfaces(AstConstructibleBlockNode astNode)
        {
            if (!astNode.IsExtended)
            {
                return AdapterInterfacesFactory();
            }

            var parentInterfaces = new SeparatedSyntaxList<BaseTypeSyntax>();
            if (astNode.IsExtendedByKnownType)
            {
                parentInterfaces = parentInterfaces.Add(SyntaxFactory.SimpleBaseType(SyntaxFactory.ParseTypeName(astNode.Extends.Reference.QualifiedName)));
            }
            else
            {
                // Any other extension only logs a warning, so the parent is left out and just the
                // adapter interfaces remain.
                Reporter.Instance.Warning($"Extension of project implements sealed adapter, forcing source inheritance for {astNode.QualifiedName} with {astNode.Extends.Reference.QualifiedName}", astNode.GetVType().VProject.ProjectName, astNode.GetVType().TypeName);
            }

            
            parentInterfaces = parentInterfaces.AddRange(AdapterInterfacesFactory());
            return parentInterfaces;
        }


        /// <summary>
        /// Adds one base-type entry for each interface name in
        /// Adapters.Connector.RequiredBlockInterfaces, in that order.
        /// </summary>
        public static SeparatedSyntaxList<BaseTypeSyntax> AdapterInterfacesFactory()
        {
            var parentInterfaces = new SeparatedSyntaxList<BaseTypeSyntax>();
            foreach (var iFace in Adapters.Connector.RequiredBlockInterfaces)
            {
                parentInterfaces = parentInterfaces.Add(SyntaxFactory.SimpleBaseType(SyntaxFactory.ParseTypeName(iFace)));

            }

            return parentInterfaces;
        }

        /// <summary>
        /// For blocks not extended by a known type, emits three members: a public _source object
        /// property with a protected setter, a public v property that reads _twinObject, and the
        /// protected _twinObject field. Blocks extended by a known type get none of these.
        /// </summary>
        public static SyntaxList<MemberDeclarationSyntax> AddBaseMembers(AstConstructibleBlockNode block)
        {
            var baseMembers = default(SyntaxList<MemberDeclarationSyntax>);

            if (block.IsExtendedByKnownType)
            {
                return baseMembers;
            }

            baseMembers = baseMembers.Add(SyntaxFactory.PropertyDeclaration(SyntaxFactory.ParseTypeName(Csharp.Object), "_source")
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword))
                .AddAccessorListAccessors(SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)),
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)).AddModifiers(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword))));

            var baseProperties = SyntaxFactory.PropertyDeclaration(SyntaxFactory.ParseTypeName(Csharp.Object), "v");

            // The getter uses "as", so v is null whenever _twinObject is not an instance of the
            // project's twin type, whose name is the project name followed by
            // ConnectorBuilder.TwinObjectSuffix.
            var plcProjectProperties = baseProperties.AddModifiers(SyntaxFactory
                .Token(SyntaxKind.PublicKeyword)).AddAccessorListAccessors(SyntaxFactory.AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).AddBodyStatements(SyntaxFactory.ParseStatement($@"return _twinObject as {block.GetVProject().ProjectName}{ConnectorBuilder.TwinObjectSuffix};")), 
                    SyntaxFactory.AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).AddBodyStatements(SyntaxFactory.ParseStatement($@"fixme;")).AddModifiers(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword)));
            
            baseMembers = baseMembers.Add(plcProjectProperties);

            baseMembers = baseMembers.Add(GetProtectedField("_twinObject", Csharp.Object));

            return baseMembers;

            
        }

        /// <summary>
        /// A null compilation unit comes back null with nothing added. Each namespace string
        /// becomes a single identifier name inside its using directive.
        /// </summary>
        public static CompilationUnitSyntax NamespaceImportFactory(IEnumerable<string> namespaces, CompilationUnitSyntax compilationUnit)
        {
            if (compilationUnit != null)
            {
                foreach (var item in namespaces)
                {

                    var usingStatement = SyntaxFactory.IdentifierName(item);

                    compilationUnit = compilationUnit.AddUsings(SyntaxFactory.UsingDirective(usingStatement).NormalizeWhitespace());
                    
                }
            }


            return compilationUnit;
        }

        /// <summary>
        /// Wraps the one class from CreateStaticClass in a one-element list.
        /// </summary>
        public static IEnumerable<ClassDeclarationSyntax> ConnectorClassFactoryObsolete(VProject vProject)
        {
            var connectorClass = CreateStaticClass(vProject);

            var result = new List<ClassDeclarationSyntax>();

            result.Add(connectorClass);

            return result;
        }

        /// <summary>
        /// Produces trivia that disables the fixed set of four compiler warnings listed here.
        /// </summary>
        internal static SyntaxTrivia NoProperties() =>
            PragmaWarning(new List<string> { "CS0169", "CS0114", "CS0108", "CS1570" });
        internal static SyntaxTrivia PragmaWarning(IEnumerable<string> errorCodes)
        {
            var pragma = SyntaxFactory.PragmaWarningDirectiveTrivia(
                SyntaxFactory.Token(SyntaxKind.DisableKeyword), true);

            return SyntaxFactory.Trivia(
                pragma.WithErrorCodes(
                    SyntaxFactory.SeparatedList<ExpressionSyntax>(
                        errorCodes.Select(p => SyntaxFactory.IdentifierName(p)))));

        }




    }
}
