/*
 * Models an array variable declaration and builds the type names and index texts the code
 * generator needs for it. InitMe reads each rank's end index from the parse tree; the factory then
 * attaches the variable declaration, whose type names are joined with an array suffix built from
 * the rank count or the sizes. Indexers lists every index combination of the literal ranks, built
 * as a cartesian product over EndIndex. Coding is handed to the constructible definition of the
 * enclosing type. Var must be set before any type-name property is read, since each one
 * dereferences Var.VarType.
 */
using Irony.Parsing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.Helper;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler.Parser.Ast
{
    public partial class AstArray : AstNodeBase
    {
        /// <summary>
        /// Returns the same instance it was given, after attaching the variable declaration that
        /// all the type-name properties depend on.
        /// </summary>
        internal static AstArray AstArrayFactory(AstArray arrayDeclaration, AstVarDeclaration varDeclaration)
        {
            arrayDeclaration.Var = varDeclaration;
            return arrayDeclaration;
        }

        public AstExtending[] Array { get; set; }
        public IEnumerable<string> UpperBounds { get; private set; } = new List<string>(); 
        /// <summary>
        /// Filled only for ranks whose end is a numeric literal; ranks bounded by a named constant
        /// add no entry, so Indexers covers only the literal ranks.
        /// </summary>
        public IList<int> EndIndex { get; } = new List<int>();

        public string OnlinerTypeName => Var.VarType.OnlinerTypeName + GetIECArrayType();
        
        public string OnlinerInterfaceTypeName => Var.VarType.OnlinerInterfaceTypeName+ GetIECArrayType();

        public string ShadowerInterfaceTypeName => Var.VarType.ShadowerInterfaceTypeName + GetIECArrayType();
        
        public string PlainerTypeName => Var.VarType.PlainerTypeName + GetIECArrayType();

        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            // Code generation for the array is left entirely to the enclosing type's constructible
            // definition.
            type.GetConstructibleDefinition().CodeMember(this, context);
        }

        public AstVarDeclaration Var { get; private set; }

        /// <summary>
        /// Reads each rank's end index of this array (not of a nested one): EndIndex holds the
        /// number, UpperBounds the C# size, the end plus one, so PLC indices stay valid.
        /// </summary>
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            var sizes = treeNode.GetThisLevelNode(Grammar.Instance.ARRAY_MULTIDIM_SIZE_DECLARATION.Name)
                .GetAllNodes(Grammar.Instance.ARRAY_END_INDEX.Name);
            var upperBounds = new List<string>();
            foreach (var endIndex in sizes)
            {
                upperBounds.Add(GetNumberLiteral(endIndex));
                // The int cast assumes the literal token's value is an int; a named-constant bound
                // is kept only in UpperBounds.
                if (endIndex.ChildNodes[0].AstNode as AstBuiltInOrQualified == null)
                    EndIndex.Add((int)endIndex.ChildNodes[0].Token.Value);
            }
            UpperBounds = upperBounds;
        }

        public IEnumerable<string> Indexers
        {
            get => GetIndexersAsString(); 
        }

        internal string GetOnlinerElementType() => Var.VarType.OnlinerTypeName + GetIECArrayElementType();
        internal string GetPlainerElementType() => Var.VarType.PlainerTypeName + GetIECArrayElementType();

        private string RemoveFromStringFirstIECMarkers(string prevType)
        {
            var index = prevType.IndexOf(Constants.ARRAYMARKER);

            if (index > 0)
            {
                // The end marker is inserted one character after the first marker found; when the
                // marker is absent or at position zero, the end marker is put at the front
                // instead.
                return prevType.Insert(index + 1, $"{Constants.ENDARRAY}");
            }

            return $"{Constants.ENDARRAY}" + prevType;
        }

        private IEnumerable<string> GetIndexersAsString()
        {
            // For end indices [1, 2] this yields six lists in order [0,0], [1,0], [0,1], [1,1],
            // [0,2], [1,2], so the first rank varies fastest.
            var result = BuildArrayTypeIntegerValues();

            List<string> declarations = new List<string>();
            
            foreach (var item in result)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Constants.ARRAYMARKER);

                foreach (var number in item)
                {
                    // The builder holds only the marker until the first number is written, so the
                    // comma is left out before the first number.
                    if (sb.ToString() != Constants.ARRAYMARKER)
                    {
                        sb.Append($",{number}");
                    }
                    else
                    {
                        sb.Append($"{number}");
                    }
                }

                sb.Append($"{Constants.ENDARRAY}");

                declarations.Add(sb.ToString());
            }

            return declarations;
        }

        /// <summary>
        /// With no literal ranks the result is empty, and Indexers returns no entries.
        /// </summary>
        private IEnumerable<List<int>> BuildArrayTypeIntegerValues()
        {
            var resultList = new List<List<int>>();

            for (var i = 0; i < EndIndex.Count(); i++)
            {
                AddDimension(EndIndex[i], ref resultList);
            }

            return resultList;
        }

        private List<List<int>> AddDimension(int endIndex, ref List<List<int>> resultList)
        {
            // The first rank seeds one single-element list for each index from 0 through endIndex
            // inclusive.
            if (resultList.Count() == 0)
            {
                for (var k = 0; k <= endIndex; k++)
                {
                    var list = new List<int>();
                    list.Add(k);
                    resultList.Add(list);
                }

                return resultList;
            }

            var tempList = new List<List<int>>();

            // Each later rank copies every existing list once for each of its own indices, so the
            // count multiplies by endIndex plus one.
            for (var j = 0; j <= endIndex; j++)
            {
                foreach (var item in resultList)
                {
                    var tmpList = new List<int>();

                    foreach (var value in item)
                    {
                        tmpList.Add(value);
                    }

                    tmpList.Add(j);

                    tempList.Add(tmpList);
                }
            }

            // The new list is also written back through the ref parameter, which is how
            // BuildArrayTypeIntegerValues picks it up while ignoring the return value.
            return resultList = tempList;
        }

        private string GetIECArrayType()
        {
            var seq = Constants.ARRAYMARKER;

            // Only the rank count matters here: for three ranks the marker is followed by EMPTY
            // written three times, separated by commas.
            for (int i = 0; i < UpperBounds.Count(); i++)
            {
                if (i == 0)
                {
                    seq += Constants.EMPTY;
                    continue;
                }

                seq += $",{Constants.EMPTY}";
            }

            return seq + Constants.ENDARRAY;
        }

        private string GetIECArrayElementType()
        {
            var text = Constants.ARRAYMARKER;

            // Unlike GetIECArrayType, this writes the actual sizes: bounds "10" and "5" give the
            // marker, then 10,5, then the end marker.
            foreach (var bound in UpperBounds)
            {
                if (text == Constants.ARRAYMARKER)
                    text += bound;
                else
                    text += $",{bound}";
            }

            return text + Constants.ENDARRAY;
        }

        private string GetNumberLiteral(ParseTreeNode node)
        {
            var child = node.ChildNodes[0].AstNode as AstBuiltInOrQualified;
            if (child != null)
            {
                // For a named-constant bound the text is built from the constant's qualified name
                // rather than from a number.
                return $"{RemoveFromStringFirstIECMarkers(child.Qualified.QualifiedName)}26";
            }

            // A literal end index of 9 yields the size text "10".
            var val = (int)node.ChildNodes[0].Token.Value + 1;
            return val.ToString();
        }
    }
}
