/*
 * Sends the coding requests for one constructible block to a set of builder coders, each of which
 * produces its own generated declaration. The constructor creates four C# builders and registers
 * each in a map keyed by its own type. It then copies that map and the TypeScript map into one
 * combined map. Each Code* method walks the combined map and hands the same AST element to every
 * builder. Type declarations run in two passes over all builders. The generated results are read
 * back through the accessors, either merged across builders or taken from one builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using vortex.compiler.Coding;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Coding
{
    public class CoderShellConstructible : ICoderShell
    {
        #region fields

        /// <summary>
        /// The block this shell was created for; every builder is built from this same block.
        /// </summary>
        AstConstructibleBlockNode astConstructible;
        /// <summary>
        /// Keyed by builder type: the key's Type selects configured attributes, and its simple Name
        /// is checked against a variable's omissions.
        /// </summary>
        Dictionary<Type, IBuilderCSharpCoder> _constructibleCSharpCoder = new Dictionary<Type, IBuilderCSharpCoder>();
        Dictionary<Type, IBuilderTypeScriptCoder> _constructibleTypeScriptCoder = new Dictionary<Type, IBuilderTypeScriptCoder>();
        /// <summary>
        /// Union of both maps, and the one every Code* method iterates; Dictionary.Add throws if a
        /// builder type is registered in both source maps.
        /// </summary>
        Dictionary<Type, IBuilderCoder> _allBuilderCoders = new Dictionary<Type, IBuilderCoder>();

        #endregion

        #region ctor

        public CoderShellConstructible(AstConstructibleBlockNode astConstructible)
        {
            this.astConstructible = astConstructible;


            // The named fields and the map entries refer to the same builder objects, so the
            // accessors return what the Code* loops built.
            onliner = new BuilderOnliner(astConstructible);
            onlinerInterface = new BuilderOnlinerInterface(astConstructible);
            shadowerInterface = new BuilderShadowerInterface(astConstructible);
            plainer = new BuilderPlainer(astConstructible);

            _constructibleCSharpCoder.Add(typeof(BuilderOnliner), onliner);
            _constructibleCSharpCoder.Add(typeof(BuilderOnlinerInterface), onlinerInterface);
            _constructibleCSharpCoder.Add(typeof(BuilderShadowerInterface), shadowerInterface);
            _constructibleCSharpCoder.Add(typeof(BuilderPlainer), plainer);

            foreach (var coder in _constructibleCSharpCoder)
            {
                _allBuilderCoders.Add(coder.Key, coder.Value);
            }

            foreach (var coder in _constructibleTypeScriptCoder)
            {
                _allBuilderCoders.Add(coder.Key, coder.Value);
            }
        }

        #endregion

        #region publics

        /// <summary>
        /// Each builder codes the block, then receives the attributes configured for its type.
        /// Attributes are only attached when at least one exists and the builder derives from
        /// BuilderCSharpBase.
        /// </summary>
        public void CodeConstructible(AstConstructibleBlockNode block)
        {
            foreach (var b in _allBuilderCoders)
            {
                b.Value.CodeConstructible(block);

                // The type's attributes that the directives (-d) give this builder.
                var typeAttributes = block.GetVType().TypeAttributes(b.Key);
                if (typeAttributes.Any() && b.Value is BuilderCSharpBase builder)
                    builder.AddAttribute(SyntaxHelpers.CreateAttributeSyntax(typeAttributes));
            }
        }

        /// <summary>
        /// Arrays Declarations
        /// </summary>
        public void CodeMember(AstArray astArray, CodeContext context)
        {
            // An unsupported array produces nothing from any builder.
            if (astArray.Supported)
            {
                foreach (var b in _allBuilderCoders)
                {
                    // Omission is matched on the builder type's simple name, for example
                    // "BuilderPlainer", so one array can be skipped by some builders and coded by
                    // others.
                    if (!astArray.Var.IsOmitted(b.Key.Name))
                    {
                        b.Value.CodeMember(astArray, this, context);
                    }
                }
            }
        }

        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            foreach (var b in _allBuilderCoders)
            {
                b.Value.CodeAddedPropertyMembers(block);
            }
        }

        public void CodeMethod(AstMethodDeclaration method)
        {
            foreach (var b in _allBuilderCoders)
            {
                // The shell passes itself so the builder can reach the other builders through the
                // internal accessors.
                b.Value.CodeMethod(method, this);
            }
        }

        /// <summary>
        /// Variable Declarations
        /// </summary>
        public void CodeMember(AstVarDeclaration var, CodeContext context)
        {
            // As with arrays, unsupported variables are skipped and omission is checked per
            // builder type name.
            if (var.Supported)
            {
                foreach (var b in _allBuilderCoders)
                {
                    if (!var.IsOmitted(b.Key.Name))
                    {
                        b.Value.CodeMember(var, this, context);
                    }
                }
            }
        }

        public void CodeMember(IVTypeInfo ofType, AstVarDeclaration declaration, CodeContext context)
        {
            // Called before Knowable and TypeComplexity are read. Only a known or source enum type
            // changes the declaration; every other case falls through to the plain variable coding
            // below.
            ofType.ParseAndCompile();
            switch (ofType.Knowable)
            {
                case KnowableEnum.Unknown:
                    break;

                case KnowableEnum.Source:
                case KnowableEnum.Known:
                    switch (ofType.TypeComplexity)
                    {
                        case Vortex.Connector.TypeComplexityEnum.Unknown:
                            break;

                        case Vortex.Connector.TypeComplexityEnum.Base:
                            break;

                        case Vortex.Connector.TypeComplexityEnum.Enum:
                            // An enumeration type is coded as its enumerator. If the node is not
                            // an AstNodeENUM, null is passed on.
                            AstNodeENUM astNode = (ofType as VComplexType).AstNode as AstNodeENUM;
                            declaration.MakeEnumeratorType(astNode);
                            break;

                        case Vortex.Connector.TypeComplexityEnum.Code:
                            break;
                    }

                    break;
            }

            // This overload applies the Supported check and the per-builder omission check after
            // any enum adjustment.
            CodeMember(declaration, context);
        }

        /// <summary>
        /// Given the complexity of types
        /// need a two pass to resolve
        /// all cross types 
        /// </summary>
        public void CreateTypeDeclaration(VComplexType vtype)
        {
            // Every builder finishes CodeCrossObjects before any builder runs CreateDeclarations.
            // Interleaving the two calls per builder would break that order.
            foreach (var builder in _allBuilderCoders)
            {
                builder.Value.CodeCrossObjects(vtype, this);
            }

            foreach (var builder in _allBuilderCoders)
            {
                builder.Value.CreateDeclarations(vtype, this);
            }
        }

        public bool PropertyExists(string memberName)
        {
            // Only the onliner is consulted; the other builders do not take part in this check.
            return onliner.CheckAndDeclare(memberName);
        }

        #endregion

        #region  accessors

        /// <summary>
        /// Returns a new list on each read. It holds only the non-null declarations of the C#
        /// builders, so a builder that produced nothing is left out.
        /// </summary>
        public IEnumerable<Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode> CSharpDeclarationSyntaxNodes
        {
            get
            {
                List<Microsoft.CodeAnalysis.CSharp.Syntax.TypeDeclarationSyntax> list = new List<Microsoft.CodeAnalysis.CSharp.Syntax.TypeDeclarationSyntax>();

                foreach (var builder in _constructibleCSharpCoder)
                {
                    if (builder.Value.DeclarationSyntax != null)
                    {
                        list.Add(builder.Value.DeclarationSyntax);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Flattens each TypeScript builder's declaration collection into one string per element,
        /// using ToString.
        /// </summary>
        public IEnumerable<string> TypeScriptSources
        {
            get
            {
                List<string> sources = new List<string>();

                foreach (var builder in _constructibleTypeScriptCoder)
                {
                    if (builder.Value.DeclarationSyntax != null)
                    {
                        foreach (var syntax in builder.Value.DeclarationSyntax)
                        {
                            sources.Add(syntax.ToString());
                        }
                    }
                }
                return sources;
            }
        }

        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode OnlineCSharpDeclarationSyntaxNodes => onliner.DeclarationSyntax;
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode IOnlineCSharpDeclarationSyntaxNodes => onlinerInterface.DeclarationSyntax;
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode IShadowCSharpDeclarationSyntaxNodes => shadowerInterface.DeclarationSyntax;
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode PlainCSharpDeclarationSyntaxNodes => plainer.DeclarationSyntax;
        /// <summary>
        /// The plain exchange-methods partial and the PLC documentation type both come from the
        /// onliner, not from the plainer.
        /// </summary>
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode PlainExchangeMethodsPartialCSharpDeclarationSyntaxNodes => onliner.PlainExchangeMethodsDeclarationSyntax;
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode PlcDocumentationTypeDeclarationSyntax => onliner.PlcDocumentationTypeDeclarationSyntax;
        /// <summary>
        /// Constructible blocks yield no enum declaration here; this always returns null.
        /// </summary>
        public Microsoft.CodeAnalysis.CSharp.CSharpSyntaxNode EnumCSharpDeclarationSyntaxNodes => null;

        #endregion

        #region privates

        /// <summary>
        /// The same instances that the constructor registered in the coder maps.
        /// </summary>
        BuilderOnliner onliner;
        BuilderOnlinerInterface onlinerInterface;
        BuilderPlainer plainer;
        BuilderShadowerInterface shadowerInterface;

        /// <summary>
        /// Clears only the plainer's collected code; the other builders keep theirs.
        /// </summary>
        internal void ClearCollectedCode()
        {
            plainer.ClearCollectedCode();
        }

        #endregion

        #region accessors for interface,extension classes

        internal BuilderOnliner GetOnliner() => onliner;
        internal BuilderOnlinerInterface GetOnlinerInterface() => onlinerInterface;

        internal BuilderPlainer GetPlainer() => plainer;
        internal BuilderShadowerInterface GetShadower() => shadowerInterface;
        #endregion
    }
}
