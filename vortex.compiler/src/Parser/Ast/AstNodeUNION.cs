/*
 * Represents a union declaration in the syntax tree whose members come from one variable
 * declaration list. Initialization picks that list out of the parse node. Code generation then
 * reports an extension by an unknown type, emits the list into the target complex type and adds
 * the property members. The declaration section is built on demand, wrapping that single list.
 */
using System.Collections.Generic;
using Irony.Parsing;
using Vortex.Compiler.Parser;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;

namespace vortex.compiler.Parser.Ast
{
    public class AstNodeUNION : AstConstructibleBlockNode
    {
        private AstVarDeclarationSection varDeclarationSection;
        public override AstVarDeclarationSection VarDeclarationSection
        {
            get
            {
                // Built on first read and cached afterwards, so it should be read only after
                // InitMe has run; an earlier read would cache a section holding a null list.
                if (varDeclarationSection == null)
                {
                    // Wraps the single list in one group inside one section, so that code
                    // expecting sections sees the union's members in the usual shape.
                    AstVarDeclarationGroup group = new AstVarDeclarationGroup();
                    varDeclarationSection = new AstVarDeclarationSection();
                    group.VarDeclarationList.Add(GetVarDeclarationList());
                    varDeclarationSection.VarDeclarationGroups.Add(group);
                }
                return varDeclarationSection;
            }
        }

        private AstVarDeclarationList varDeclarationList;
        private AstVarDeclarationList GetVarDeclarationList()
        {
            return varDeclarationList;
        }

        private void SetVarDeclarationList(AstVarDeclarationList list)
        {
            varDeclarationList = list;
        }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            base.InitMe(context, treeNode);
            SetVarDeclarationList(treeNode.GetThisLevelNode(Grammar.Instance.VAR_DECLARATION_LIST.Name).AstNode as AstVarDeclarationList);
        }

        protected override void CodeMe(CodeContext context, VComplexType vtype)
        {
            // An extension by a known type needs nothing here; any other extension is only
            // reported, and coding carries on.
            if (IsExtended)
                if (IsExtendedByKnownType) { } else Reporter.Instance.ExtendedByUnknownType(context, vtype, this);

            // The members are coded into the type before the added property members are coded.
            GetVarDeclarationList().Code(context, vtype);
            vtype.GetConstructibleDefinition().CodeAddedPropertyMembers(this);
        }

        protected override void PreCodeMe(object param) { }
    }
}
