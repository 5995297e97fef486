/*
 * Parses one group of variable declarations and codes it. InitMe takes the group kind from the
 * term name of the first child, the single group-properties node and every declaration-list node
 * under it. CodeMe first puts the group properties into the shared code context and then codes
 * each declaration list in source order, so every list is coded while the context holds this
 * group's properties.
 */
using Irony.Parsing;
using System;
using System.Collections.Generic;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;

using vortex.compiler.Parser.Ast;

namespace vortex.compiler.ST_DeclarationParser
{
    public class AstVarDeclarationGroup : AstNodeBase
    {
        public string ProjectNamespace { get; internal set; }

        private VarDeclarationGroupTypeEnumerator GetDeclarationGroupTypeEnumeratorFromString(string value, DefaultAstContext context)
        {
            // Enum.Parse is case-sensitive, and a term name with no matching member throws an
            // ArgumentException, which is rethrown unchanged.
            try { return (VarDeclarationGroupTypeEnumerator)Enum.Parse(typeof(VarDeclarationGroupTypeEnumerator), value); }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            var item = treeNode.ChildNodes[0];

            GroupType = GetDeclarationGroupTypeEnumeratorFromString(item.Term.Name, context);

            // Find returns null when no properties node is present, and reading AstNode from it
            // then throws.
            VarDeclarationGroupProperties = item.ChildNodes.Find(e => e.Term.Name == Nonterminals.VAR_DECLARATION_GROUP_PROPERTIES.Name).
                    AstNode as AstVarDeclarationGroupProperties;

            VarDeclarationList = item.ChildNodes.FindAll(e => e.Term.Name == Nonterminals.VAR_DECLARATION_LIST.Name)
                    .ConvertAll(e => e.AstNode as AstVarDeclarationList);
        }

        public VarDeclarationGroupTypeEnumerator GroupType { get; private set; }

        public AstVarDeclarationGroupProperties VarDeclarationGroupProperties { get; private set; }

        /// <summary>
        /// The empty list is only an initial value; InitMe replaces it with the converted
        /// declaration lists.
        /// </summary>
        public List<AstVarDeclarationList> VarDeclarationList { get; private set; } = new List<AstVarDeclarationList>();

        protected override void CodeMe(CodeContext context, VComplexType type)
        {
            // This assignment must come before the loop; it overwrites whatever properties an
            // earlier group left in the context.
            context.VarGroupProperties = this.VarDeclarationGroupProperties;

            foreach (var item in VarDeclarationList)
            {
                item.Code(context, type);
            }
        }
    }
}
