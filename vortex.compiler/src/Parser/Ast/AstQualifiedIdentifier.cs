/*
 * Splits a dotted name from the parse tree into a namespace and a final identifier. From these it
 * builds the names of related generated types. All tokens but the last form Namespace, joined with
 * dots, and the last token is Identifier. A parse node with no children is reported as an error
 * during initialization.
 */
using System;
using Irony.Parsing;
using Vortex.Compiler.Parser;

namespace vortex.compiler.Parser.Ast
{
    public class AstQualifiedIdentifier : AstNodeBase
    {
        private string namespaceName;
        private string identifier;
        private string projectNamespace;
        public string Namespace
        {
            get { return this.namespaceName; }

            private set { this.namespaceName = value; }
        }

        public string Identifier
        {
            get { return this.identifier; }

            private set { this.identifier = value; }
        }

        /// <summary>
        /// For Namespace "a.b" and Identifier "C" this gives "a.b.IC"; with no namespace it gives
        /// "IC".
        /// </summary>
        public string OnlinerInterfaceTypeName => string.IsNullOrWhiteSpace(Namespace) ? $"I{Identifier}" : $"{Namespace}.I{Identifier}";
        public string PlainerTypeName => string.IsNullOrWhiteSpace(Namespace) ? $"Plainer{Identifier}" : $"{Namespace}.Plainer{Identifier}";
        public string ShadowerInterfaceTypeName => string.IsNullOrWhiteSpace(Namespace) ? $"Shadower{Identifier}" : $"{Namespace}.Shadower{Identifier}";

        public string SignalRHubTypeName => string.IsNullOrWhiteSpace(Namespace) ? $"{ProjectNamespace}.{Identifier}SignalRHub" : $"{Namespace}.{Namespace}.{Identifier}SignalRHub";
        /// <summary>
        /// With children a, b and C this yields "a.b.C"; with one child C it is just "C".
        /// </summary>
        public string QualifiedName => string.IsNullOrWhiteSpace(Namespace) ? Identifier : $"{Namespace}.{Identifier}";
        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            ParseTreeNodeList list = GetChildNodes(treeNode);
            // Stops one short of the last child, so for a, b, C the loop builds Namespace "a",
            // then "a.b".
            for (int i = 0; i < list.Count - 1; i++)
            {
                Namespace = string.IsNullOrWhiteSpace(Namespace) ? GetText(list[i].Token) : $"{Namespace}.{GetText(list[i].Token)}";
            }

            try
            {
                // With no children the index is -1 and throws, and the catch reports the error
                // instead.
                Identifier = GetText(list[list.Count - 1].Token);
            }
            catch (Exception)
            {
                this.Error(ATT.NOT_QUALIFIED_IDENTIFIER_CTOR_1, context, treeNode, this);
            }
        }


        /// <summary>
        /// Only SignalRHubTypeName reads this, and only when Namespace is blank.
        /// </summary>
        public string ProjectNamespace
        {
            get { return projectNamespace; }
            internal set { projectNamespace = value; }
        }
    }
}
