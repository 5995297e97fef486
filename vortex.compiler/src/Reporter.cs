/*
 * Compiler-side reporter that formats warnings and errors with project, type and position. It
 * passes every message to the adapter project's Serilog logger and is reached through a lazily
 * created single instance.
 */
using System;
using Serilog.Events;
using vortex.compiler.Compiler;
using vortex.compiler.Parser.Ast;

namespace vortex.compiler
{
    /// <summary>
    /// The compiler's reporter; it writes through the adapter's Serilog logger.
    /// </summary>
    public class Reporter
    {
        public static LogEventLevel VerbosityLevel { get; set; }

        private static Reporter instance;

        public static Reporter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Reporter();
                }
                return instance;
            }
        }

        /// <summary>
        /// Read on every call, so each message goes to whatever logger the adapter reporter holds
        /// at that moment.
        /// </summary>
        private Serilog.ILogger Logger => Vortex.Adapter.Project.Reporter.Instance.Logger;

        public void Information(string message) => Logger.Information(message);

        public void Verbose(string message) => Logger.Verbose(message);

        /// <summary>
        /// Project, type and position go before the message: "Project.Type(line,column): message".
        /// </summary>
        public void Warning(string message, string project, string type, int line = 0, int column = 0)
            => Logger.Warning(Format(message, project, type, line, column));

        /// <summary>
        /// The source text, if any, is appended after the formatted message with no separator.
        /// </summary>
        public void Error(string message, string project, string type, int line = 0, int column = 0, string source = "")
            => Logger.Error(Format(message, project, type, line, column) + source);

        public void Error(Exception exception, string message) => Logger.Error(exception, message);

        /// <summary>
        /// Reported as a warning at position (0,0), since no line or column is passed.
        /// </summary>
        public void ExtendedByUnknownType(CodeContext context, VComplexType type, AstBlockNode node)
            => Warning($"'{node.Name}' extends the unknown type '{node.Extends.Reference.QualifiedName}'.", type.VProject?.ProjectName, type.TypeName);

        private static string Format(string message, string project, string type, int line, int column)
        {
            var where = string.IsNullOrEmpty(project) ? type : $"{project}.{type}";
            // With neither project nor type, the message gets no prefix, and the position is
            // dropped too.
            if (string.IsNullOrEmpty(where)) return message;
            return $"{where}({line},{column}): {message}";
        }
    }

    /// <summary>
    /// Verbosity levels of the compiler's reporter.
    /// </summary>
    public static class VerbosityLevel
    {
        public const LogEventLevel VERBOSE = LogEventLevel.Verbose;
    }
}
