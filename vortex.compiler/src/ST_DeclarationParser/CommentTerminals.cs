/*
 * Three hand-written Irony terminals for the declaration lexer: nested block comments, line
 * comments that stop early at given symbols, and documentation text with escapes. Each TryMatch
 * advances PreviewPosition over what it consumes and creates a token from the previewed span.
 * Returning null tells Irony the terminal does not match at that position, while an error token
 * reports malformed input.
 */
namespace vortex.compiler.ST_DeclarationParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Irony.Parsing;

    /// <summary>
    /// (* ... *) comment; comments inside it nest, as structured text allows.
    /// </summary>
    public class MultiLineCommentTerminal : Terminal
    {
        private readonly string _start;
        private readonly string _end;

        public MultiLineCommentTerminal(string name, string start, string end) : base(name, TokenCategory.Comment)
        {
            _start = start;
            _end = end;
        }

        public override IList<string> GetFirsts() => new[] { _start };

        public override Token TryMatch(ParsingContext context, ISourceStream source)
        {
            if (!source.MatchSymbol(_start)) return null;
            source.PreviewPosition += _start.Length;
            // Depth counts open comments, so "(* a (* b *) c *)" goes 1, 2, 1, 0 and the token
            // ends after the last close.
            var depth = 1;
            while (!source.EOF())
            {
                if (source.MatchSymbol(_end))
                {
                    source.PreviewPosition += _end.Length;
                    if (--depth == 0) return source.CreateToken(OutputTerminal);
                    continue;
                }
                if (source.MatchSymbol(_start))
                {
                    source.PreviewPosition += _start.Length;
                    depth++;
                    continue;
                }
                source.PreviewPosition++;
            }
            // Reaching the end of input with depth above zero gives an error token rather than a
            // comment.
            return context.CreateErrorToken("Unclosed comment.");
        }
    }

    /// <summary>
    /// // comment up to the end of the line, or up to the first of the given symbols, which is
    /// left for the next token.
    /// </summary>
    public class SingleLineCommentTerminal : Terminal
    {
        private readonly string _start;
        private readonly string[] _stopSymbols;

        public SingleLineCommentTerminal(string name, string start, params string[] stopSymbols) : base(name, TokenCategory.Comment)
        {
            _start = start;
            // Every kind of line break ends the comment, in addition to the caller's own stop
            // symbols.
            _stopSymbols = stopSymbols.Concat(new[] { "\r", "\n", "\u2028", "\u2029" }).ToArray();
        }

        public override IList<string> GetFirsts() => new[] { _start };

        public override Token TryMatch(ParsingContext context, ISourceStream source)
        {
            if (!source.MatchSymbol(_start)) return null;
            source.PreviewPosition += _start.Length;
            // Input that ends before any stop symbol still yields a comment up to the end.
            while (!source.EOF() && !_stopSymbols.Any(source.MatchSymbol))
            {
                source.PreviewPosition++;
            }
            return source.CreateToken(OutputTerminal);
        }
    }

    /// <summary>
    /// Text of a { ... } documentation block, up to the closing symbol, which it leaves for the
    /// grammar. The escape symbol lets the text hold the braces ($} or ${) and itself ($$);
    /// the token value is the text with the escapes resolved.
    /// </summary>
    public class DocumentationTerminal : Terminal
    {
        private readonly string _open;
        private readonly string _close;
        private readonly string _escape;
        private readonly StringOptions _options;

        public DocumentationTerminal(string name, string open, string close, string escape, StringOptions options) : base(name)
        {
            _open = open;
            _close = close;
            _escape = escape;
            _options = options;
        }

        /// <summary>
        /// Reads character by character until the close symbol, testing the escape first so that an
        /// escaped close or open is taken as text.
        /// </summary>
        public override Token TryMatch(ParsingContext context, ISourceStream source)
        {
            var value = new StringBuilder();
            while (!source.EOF())
            {
                if (source.MatchSymbol(_escape))
                {
                    source.PreviewPosition += _escape.Length;
                    // An escape as the last character is dropped and the loop ends, which gives
                    // the unclosed error below.
                    if (source.EOF()) break;
                    value.Append(source.PreviewChar);
                    source.PreviewPosition++;
                    continue;
                }
                if (source.MatchSymbol(_close))
                {
                    // Empty text at the close yields no token, so this terminal does not match an
                    // empty block.
                    if (value.Length == 0) return null;
                    return source.CreateToken(OutputTerminal, value.ToString());
                }
                // An unescaped open inside the text is an error, not a nested block.
                if (source.MatchSymbol(_open))
                    return context.CreateErrorToken("Unexpected '" + _open + "' in documentation.");
                // Line breaks count as text only when the options allow them.
                if ((source.PreviewChar == '\n' || source.PreviewChar == '\r') && (_options & StringOptions.AllowsLineBreak) == 0)
                    return context.CreateErrorToken("Line break in documentation.");
                value.Append(source.PreviewChar);
                source.PreviewPosition++;
            }
            return context.CreateErrorToken("Unclosed documentation.");
        }
    }
}
