/*
 * Turns one CLR attribute argument into C# source text according to the grammar term of its first
 * child. A qualified identifier becomes its dotted name, a typeof expression becomes typeof of
 * that name, a number is written in invariant form and a string becomes an escaped, quoted
 * literal. ArgumentType records which of the four cases applied. When the term matches none of
 * them, AttributeValue stays null.
 */
using Irony.Parsing;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Globalization;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.ST_DeclarationParser
{
    public class AstClrAttributeArgument : AstNodeBase
    {
        private string _termName;

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            _termName = treeNode.ChildNodes[0].Term.Name;
            
            if (_termName == Nonterminals.CSharpQualifiedIdentifier.Name)
            {
                try 
                {
                    ArgumentType = ArgumentTypeEnum.Reference;
                    // If the child's node is not a qualified identifier, the as-cast yields null,
                    // the property access throws, and the catch replaces that with a general
                    // exception.
                    AttributeValue = (treeNode.ChildNodes[0].AstNode as AstCSharpQualifiedIdentifier).FullyQualified;
                }
                catch (Exception)
                {
                    throw new Exception("Unknown CLR attribute type.");
                }
            }
            else if (_termName == Nonterminals.CSharpTypeOfExpression.Name)
            {
                ArgumentType = ArgumentTypeEnum.TypeOfExpression;
                try 
                {   //Format: stringrepresentation of namespace and identifier
                    // For a typeof node over a.b.C this produces the text typeof(a.b.C).
                    AttributeValue = $"typeof({(treeNode.ChildNodes[0].AstNode as AstClrCSharpTypeofExpression).ArgumentIdentifier.FullyQualified})";
                }
                catch (Exception)
                {
                    throw new Exception("Unknown CLR attribute type.");
                }
            }
            else if (_termName == Nonterminals.CSharpNumberLiteral.Name)
            {
                ArgumentType = ArgumentTypeEnum.NumberLiteral;
                // The invariant culture keeps the decimal separator a point in every locale, so
                // 1.5 is written as "1.5", never "1,5".
                AttributeValue = Convert.ToString(TreeNodeHelpers.GetTheOnlyNode(treeNode, _termName).Token.Value, CultureInfo.InvariantCulture);
            }
            else if (_termName == Nonterminals.CSharpStringLiteral.Name)
            {
                ArgumentType = ArgumentTypeEnum.StringLiteral;
                // The token value (its escapes already resolved) is written back as a quoted,
                // escaped C# string literal.
                AttributeValue = SymbolDisplay.FormatLiteral(TreeNodeHelpers.GetTheOnlyNode(treeNode, _termName).Token.ValueString, true);
            }
        }

        public string AttributeValue { get; private set; }
        public ArgumentTypeEnum ArgumentType { get; private set; }

        /// <summary>
        /// The factory sets only the text, so ArgumentType keeps its default, NumberLiteral, the
        /// first enum member.
        /// </summary>
        public static AstClrAttributeArgument AstClrAttributeArgumentFactory(string argumentValue) =>
            new AstClrAttributeArgument
            {
                AttributeValue = argumentValue
            };

        public enum ArgumentTypeEnum
        {
            NumberLiteral,
            StringLiteral,
            Reference,
            TypeOfExpression,
        }
    }
}
