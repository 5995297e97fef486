// Stand-in for a .resx writer (System.Resources.NetStandard; Windows Forms' writer is not part of
// .NET here). Written from its callers: named string resources, written as a .resx document that
// Visual Studio reads when the writer is disposed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace System.Resources.NetStandard
{
    /// <summary>One named resource.</summary>
    public class ResXDataNode
    {
        public ResXDataNode(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class ResXResourceWriter : IDisposable
    {
        private readonly Stream _stream;
        private readonly List<ResXDataNode> _nodes = new List<ResXDataNode>();
        private bool _written;

        public ResXResourceWriter(Stream stream)
        {
            _stream = stream;
        }

        public void AddResource(ResXDataNode node)
        {
            _nodes.Add(node);
        }

        /// <summary>Writes the document; the stream stays open for its owner.</summary>
        private void Generate()
        {
            if (_written) return;
            _written = true;

            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (var w = XmlWriter.Create(_stream, settings))
            {
                // No XML schema is written ahead of the headers, while the
                // System.Resources.NetStandard writer writes one before them.
                w.WriteStartElement("root");
                WriteHeader(w, "resmimetype", "text/microsoft-resx");
                WriteHeader(w, "version", "2.0");
                WriteHeader(w, "reader", "System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                WriteHeader(w, "writer", "System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                foreach (var node in _nodes)
                {
                    w.WriteStartElement("data");
                    w.WriteAttributeString("name", node.Name);
                    w.WriteAttributeString("xml", "space", null, "preserve");
                    // Every value is written as its ToString text with no type attribute, so a
                    // non-string value reads back as a string, while the library writer records
                    // the value's type.
                    w.WriteElementString("value", node.Value?.ToString() ?? string.Empty);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            _stream.Flush();
        }

        private static void WriteHeader(XmlWriter w, string name, string value)
        {
            w.WriteStartElement("resheader");
            w.WriteAttributeString("name", name);
            w.WriteElementString("value", value);
            w.WriteEndElement();
        }

        public void Dispose()
        {
            Generate();
        }
    }
}
