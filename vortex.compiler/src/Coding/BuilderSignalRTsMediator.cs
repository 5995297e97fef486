/*
 * Collects a constructible block's variable declarations for a TypeScript-side mediator.
 * CodeMember appends each variable to _mediatorVars in call order, while the other interface
 * callbacks have empty bodies.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using SF = Microsoft.CodeAnalysis.CSharp.SyntaxFactory;
using SK = Microsoft.CodeAnalysis.CSharp.SyntaxKind;
using Vortex.Compiler.Parser.Ast;
using Microsoft.CodeAnalysis;
using vortex.compiler.Parser.Ast;
using vortex.compiler.Compiler;

namespace vortex.compiler.Coding
{
    public class BuilderSignalRTsMediator : BuilderTypeScriptBase, IBuilderTypeScriptCoder
    {
        /// <summary>
        /// Unqualified block name; a null Name becomes an empty string.
        /// </summary>
        public string TypeName => AstConstructible.Name ?? "";


        /// <summary>
        /// Variables kept in the order CodeMember receives them; duplicates are not filtered.
        /// </summary>
        private readonly List<AstVarDeclaration> _mediatorVars = new List<AstVarDeclaration>();

        public BuilderSignalRTsMediator(AstConstructibleBlockNode astConstructible)
             : base(astConstructible) { }


        public void CodeCrossObjects(VComplexType vtype, CoderShellConstructible coderShell)
        {
        }

        public void CodeMember(AstVarDeclaration var, CoderShellConstructible coderShell, CodeContext context) => 
            _mediatorVars.Add(var);

        public void CodeMember(AstArray array, CoderShellConstructible coderShell, CodeContext context)
        {
            
        }

        public void CodeMethod(AstMethodDeclaration methodDeclaration, CoderShellConstructible coderShell)
        {
        }

        public void CodeConstructible(AstConstructibleBlockNode block)
        {
        }

        public void CodeAddedPropertyMembers(AstConstructibleBlockNode block)
        {
            
        }

        /// <summary>
        /// Map a visibility to valid code string
        /// </summary>
        private string VisibilityStateString(string visibility)
        {
            // Only a value equal to IN maps to the input string; every other value, including
            // unknown ones, maps to the output string. A null visibility throws here.
            if (visibility.Equals(DefinitionDataModelVisibility.IN))
                return "" + DefinitionDataModelVisibility.VISIBILITY_INPUT + "";

            return "" + DefinitionDataModelVisibility.VISIBILITY_OUPUT + "";
        }


    }
}
