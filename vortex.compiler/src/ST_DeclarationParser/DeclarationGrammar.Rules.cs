namespace vortex.compiler.ST_DeclarationParser
{
    using Irony.Parsing;

    public partial class DeclarationGrammar
    {
        /// <summary>
        /// Declared but not part of any rule: an in-place enum in a variable does not parse.
        /// </summary>
        public readonly NonTerminal ANONYMOUS_ENUM = new NonTerminal("ANONYMOUS_ENUM");

        #region attributes
        /// <summary>
        /// {attribute 'hide'}, {attribute 'name' := 'value'}, {attribute clr [Name(args)]} and
        /// {attribute addProperty Name value}. The opening "{attribute" is one token, so the
        /// parser tells an attribute from a documentation block by the first token.
        /// </summary>
        private void AttributeRules()
        {
            var attributeOpen = ToTerm("{attribute");

            CODESYS_ATTRIBUTE.Rule = attributeOpen + STRING_LITERAL + ((assign + CODESYS_ATTRIBUTE_VALUE) | Empty) + curlyClose;

            CSharpQualifiedIdentifier.Rule = MakePlusRule(CSharpQualifiedIdentifier, dot, CSharpIdentifier);
            CSharpTypeOfExpression.Rule = ToTerm("typeof") + bracketOpen + CSharpQualifiedIdentifier + bracketClose;
            ClrArgument.Rule = CSharpQualifiedIdentifier | CSharpTypeOfExpression | CSharpNumberLiteral | CSharpStringLiteral;
            ClrArguments.Rule = MakeStarRule(ClrArguments, comma, ClrArgument);
            ClrAttribute.Rule = CSharpQualifiedIdentifier + bracketOpen + ClrArguments + bracketClose;
            ClrReference.Rule = attributeOpen + ToTerm("clr") + squareOpen + ClrAttribute + squareClose + curlyClose;

            AddedPropertyValue.Rule = CSharpStringLiteral | CSharpNumberLiteral;
            AddPropertyAttribute.Rule = attributeOpen + ToTerm("addProperty") + CSharpIdentifier + AddedPropertyValue + curlyClose;

            ATTRIBUTE.Rule = CODESYS_ATTRIBUTE | ClrReference | AddPropertyAttribute;
            ATTRIBUTES.Rule = MakeStarRule(ATTRIBUTES, ATTRIBUTE);
            // One list under three names; the token after the list tells which one it is.
            BLOCK_ATTRIBUTES.Rule = ATTRIBUTES;
            METHOD_ATTRIBUTES.Rule = ATTRIBUTES;
            VARIABLE_ATTRIBUTES.Rule = ATTRIBUTES;

            // Delimiters are left out of the tree, so list nodes hold only their items.
            MarkPunctuation(dot, comma);
        }
        #endregion

        #region manifest
        /// <summary>
        /// The header the solution readers put ahead of a declaration: [NS : 'A.B' NAME : 'X'],
        /// for a STRUCT, UNION or ALIAS followed by its kind, e.g. [STRUCT]. Without it no
        /// UNIT_MANIFEST node is left in the tree.
        /// </summary>
        private void ManifestRules()
        {
            UNIT_MANIFEST_NAMESPACE.Rule = ToTerm("NS") + colon + STRING_LITERAL;
            UNIT_MANIFEST_NAME.Rule = ToTerm("NAME") + colon + STRING_LITERAL;
            var kind = new NonTerminal("UNIT_MANIFEST_KIND");
            kind.Rule = (squareOpen + (STRUCT | UNION | ToTerm("ALIAS")) + squareClose) | Empty;

            // The written manifest keeps the name UNIT_MANIFEST; the empty one is dropped.
            var manifest = new NonTerminal(UNIT_MANIFEST.Name);
            manifest.Rule = squareOpen + UNIT_MANIFEST_NAMESPACE + UNIT_MANIFEST_NAME + squareClose + kind;
            UNIT_MANIFEST.Rule = manifest | Empty;
            MarkTransient(UNIT_MANIFEST);
        }
        #endregion

        #region comments
        private void CommentTerminals()
        {
            NonGrammarTerminals.Add(MULTILINE_COMMENT);
            NonGrammarTerminals.Add(MULTILINE_COMMENT_IGNORE);
            NonGrammarTerminals.Add(SINGLE_LINE_COMMENT);
        }
        #endregion

        #region enum
        /// <summary>
        /// TYPE E_Color : (Red := 1, Green) INT; END_TYPE. Items may carry documentation and a
        /// value; the base type and the semicolon are optional.
        /// </summary>
        private void EnumRules()
        {
            ENUMERATOR_ITEM.Rule = DOCUMENTATION_MEMBER + ENUMERATOR_ITEM_IDENTIFIER + ((assign + ENUMERATOR_VALUE) | Empty);
            ENUMERATOR_ITEMS.Rule = MakePlusRule(ENUMERATOR_ITEMS, comma, ENUMERATOR_ITEM);
            ENUM_VALUE_MODIFIER.Rule = BUILT_IN_TYPE | Empty;

            ENUM_BLOCK.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                TYPE +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                BlockExtensions + colon + bracketOpen + ENUMERATOR_ITEMS + bracketClose + ENUM_VALUE_MODIFIER +
                (semiColon | Empty) +
                END_TYPE + (semiColon | Empty);
        }
        #endregion

        #region union
        /// <summary>
        /// TYPE U_Data : UNION ... END_UNION END_TYPE, with the prefix STRUCT has.
        /// </summary>
        private void UnionRules()
        {
            KeyTerms.Add(UNION.Text, UNION);
            KeyTerms.Add(END_UNION.Text, END_UNION);

            UNION_BLOCK.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                BLOCK_ATTRIBUTES +
                TYPE +
                BLOCK_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                FORCED_DERIVABILITY_MODIFIER +
                IDENTIFIER +
                BlockExtensions + colon + UNION + VAR_DECLARATION_LIST + END_UNION + END_TYPE;
        }
        #endregion

        #region method
        /// <summary>
        /// METHOD PUBLIC Name : RETURN_TYPE followed by its VAR sections, if any.
        /// </summary>
        private void MethodRules()
        {
            KeyTerms.Add(FUNCTION_BLOCK.Name, (KeyTerm)FUNCTION_BLOCK);
            KeyTerms.Add(METHOD.Name, (KeyTerm)METHOD);
            KeyTerms.Add(PROPERTY.Text, PROPERTY);

            METHOD_ACCESS_MODIFIER.Rule = Empty | PUBLIC | PROTECTED | PRIVATE | INTERNAL;

            METHOD_DECLARATION.Rule =
                UNIT_MANIFEST +
                DOCUMENTATION_BLOCK +
                METHOD_ATTRIBUTES +
                METHOD +
                METHOD_ACCESS_MODIFIER +
                DERIVABILITY_MODIFIER +
                IDENTIFIER +
                (colon + RETURN_TYPE | Empty) +
                (semiColon | Empty) +
                (VAR_DECLARATION_SECTION | Empty);
        }
        #endregion
    }
}
