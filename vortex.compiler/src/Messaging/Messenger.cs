using System;
using System.Collections.Generic;
using Irony;

namespace vortex.compiler.Messaging.CompilerMessaging
{
    /// <summary>
    /// Collects the parser's messages per project and type.
    /// </summary>
    public static class Messenger
    {
        /// <summary>
        /// Nothing in this class removes entries, so messages from every project in the run build
        /// up here.
        /// </summary>
        private static readonly List<Message> messages = new List<Message>();

        /// <summary>
        /// Returns the list itself, not a copy, so messages added later also appear through it.
        /// </summary>
        public static IEnumerable<Message> Messages => messages;

        public static void AddMessage(LogMessageList parserMessages, string project, string type)
        {
            foreach (var message in parserMessages)
            {
                messages.Add(new Message(project, type, message.Message, message.Location.Line, message.Location.Column));
            }
        }

        public static void AddMessage(string message, string project, string type, Exception exception)
        {
            // The text is the caller's text, a colon, and the exception's text. For example,
            // "Parse failed" with "bad token" gives "Parse failed: bad token".
            messages.Add(new Message(project, type, message + ": " + exception.Message, 0, 0));
        }

        public class Message
        {
            public Message(string project, string type, string text, int line, int column)
            {
                Project = project;
                Type = type;
                Text = text;
                Line = line;
                Column = column;
            }

            public string Project { get; private set; }
            public string Type { get; private set; }
            public string Text { get; private set; }
            public int Line { get; private set; }
            public int Column { get; private set; }
        }
    }
}
