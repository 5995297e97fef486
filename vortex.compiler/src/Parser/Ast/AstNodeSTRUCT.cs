using Irony.Parsing;
using vortex.compiler.Compiler;
using vortex.compiler.ST_DeclarationParser;
using Vortex.Compiler.Parser;


namespace vortex.compiler.Parser.Ast
{
    public class AstNodeSTRUCT : AstConstructibleBlockNode
    {
        private AstVarDeclarationSection _varDeclSection;

        /// <summary>
        /// Built once on first access and cached. It wraps whatever VarDeclarationList holds at
        /// that moment, so a later assignment to it is not seen here.
        /// </summary>
        public override AstVarDeclarationSection VarDeclarationSection {
            get {
                if (_varDeclSection == null)
                {
                    // Here we mimic FBs and GVLs as if they would have var blocks as well.
                    // We create our own var block that holds all the declarations.
                    var localGroup = new AstVarDeclarationGroup();
                    localGroup.VarDeclarationList.Add(VarDeclarationList);

                    // Create var block section.
                    _varDeclSection = new AstVarDeclarationSection();
                    
                    // Add all var blocks to the section.
                    _varDeclSection.VarDeclarationGroups.Add(localGroup);
                }

                return _varDeclSection;
            }
        }

        private AstVarDeclarationList _varDeclList;

        private AstVarDeclarationList VarDeclarationList
        {
            get { return _varDeclList; }
            set { _varDeclList = value; }
        }

        protected override void InitMe(DefaultAstContext context, ParseTreeNode treeNode)
        {
            base.InitMe(context, treeNode);
            VarDeclarationList = treeNode.GetThisLevelNode(Grammar.Instance.VAR_DECLARATION_LIST.Name).AstNode as AstVarDeclarationList;
        }

        protected override void CodeMe(CodeContext context, VComplexType vtype)
        {
            // Report an extension that could not be resolved to a known type.
            if (IsExtended && !IsExtendedByKnownType)
            {
                Reporter.Instance.ExtendedByUnknownType(context, vtype, this);
            }
            
            // Codes the flat list directly rather than through the synthesized
            // VarDeclarationSection.
            VarDeclarationList.Code(context, vtype);
            
            // Add all property members.
            vtype.GetConstructibleDefinition().CodeAddedPropertyMembers(this);
        }
        
        protected override void PreCodeMe(object param)
        {
        }
    }
}
