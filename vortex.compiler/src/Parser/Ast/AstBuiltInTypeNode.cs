using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    /// <summary>
    /// A built-in type. The name is the one the connector knows: TIME_OF_DAY is TOD,
    /// DATE_AND_TIME is DT, and a string keeps no size.
    /// </summary>
    public partial class AstBuiltInTypeNode : AstNodeBase
    {
        public string TypeName { get; private set; }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            var child = treeNode.ChildNodes[0];
            if (child.Term.Name == Grammar.Instance.TIME_OF_DAY.Name)
                TypeName = "TOD";
            else if (child.Term.Name == Grammar.Instance.DATE_AND_TIME.Name)
                TypeName = "DT";
            else if (child.Term.Name == Grammar.Instance.STRING.Name || child.Term.Name == Grammar.Instance.WSTRING.Name)
                TypeName = child.Term.Name;
            else
                TypeName = child.FindTokenAndGetText();
        }
    }
}
