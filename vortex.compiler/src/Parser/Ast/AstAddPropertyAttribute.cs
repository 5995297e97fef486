/*
 * Carries one added property as a name and a value, filled either from a parse tree node in InitMe
 * or directly by the internal factory without a tree.
 */
using Irony.Parsing;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;

namespace vortex.compiler.Parser.Ast
{
    public class AstAddPropertyAttribute : AstNodeBase
    {
        private object _value;
        private string _name;

        internal static AstAddPropertyAttribute AstAddPropertyAttributeFactory(string name, object val) =>
            new AstAddPropertyAttribute { AddedPropertyName = name, AddedPropertyValue = val };

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            AddedPropertyName = treeNode.
                GetTheOnlyNode(Nonterminals.CSharpIdentifier.Name).
                FindToken().
                Text;

            // The value is the token value of the first child of the value node, so it keeps
            // whatever CLR type the token carries, such as a number or a string.
            AddedPropertyValue = treeNode.
                GetTheOnlyNode(Nonterminals.AddedPropertyValue.Name).
                    ChildNodes[0].
                        Token.
                            Value;
        }

        public object AddedPropertyValue { get => _value; private set => _value = value; }
        /// <summary>
        /// Interpolating the field means an unset name reads as an empty string, never null.
        /// </summary>
        public string AddedPropertyName { get => $"{_name}"; private set => _name = value; }
    }
}
