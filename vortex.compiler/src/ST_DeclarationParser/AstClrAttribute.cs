/*
 * Reads a clr attribute node from the parse tree into its qualified name and argument list, or
 * builds one directly with a single argument.
 */
using System.Collections.Generic;
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.ST_DeclarationParser
{
    /// <summary>
    /// One C# attribute to put on the generated member: its name and its arguments.
    /// </summary>
    public class AstClrAttribute : AstNodeBase
    {
        /// <summary>
        /// Namespace and name in one identifier, as dotted parts.
        /// </summary>
        public AstCSharpQualifiedIdentifier AttributeIdentifier { get; private set; }

        /// <summary>
        /// The arguments keep source order, and since commas are punctuation they are absent from
        /// the tree.
        /// </summary>
        public List<AstClrAttributeArgument> AttributeArguments { get; private set; } = new List<AstClrAttributeArgument>();

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            // Both lookups take direct children only and throw MissingMemberException if a part is
            // missing, while ClrArguments may still have no children, which gives an empty list.
            AttributeIdentifier = treeNode.GetThisLevelNode(Nonterminals.CSharpQualifiedIdentifier.Name).AstNode as AstCSharpQualifiedIdentifier;
            AttributeArguments = treeNode.GetThisLevelNode(Nonterminals.ClrArguments.Name)
                .ChildNodes.ConvertAll(node => node.AstNode as AstClrAttributeArgument);
        }

        /// <summary>
        /// Builds Namespace.Name(argument) without a parse node.
        /// </summary>
        public static AstClrAttribute AttributeFactory(string name, string @namespace, string argument) =>
            new AstClrAttribute
            {
                AttributeIdentifier = AstCSharpQualifiedIdentifier.CSharpQualifiedIdentifierFactory(string.IsNullOrEmpty(@namespace) ? name : $"{@namespace}.{name}"),
                AttributeArguments = new List<AstClrAttributeArgument> { AstClrAttributeArgument.AstClrAttributeArgumentFactory(argument) }
            };
    }
}
