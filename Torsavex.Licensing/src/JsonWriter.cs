/*
 * Turns objects, properties, arrays, dictionaries and enumerables into JSON text in one
 * StringBuilder, which ToString returns. Output builds up across calls on the same writer.
 * Containers write their members through WriteKeyValue and WriteValue. indentLevel goes up on
 * entering a container and comes back down before its closing line break, so each line break
 * indents to the current depth. Set Indented, NewLine and IndentSize before writing, because every
 * line break reads them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
internal sealed partial class JsonWriter
{
    public string NewLine
    {
        get
        {
            return this.newLine;
        }
        set
        {
            this.newLine = value;
        }
    }

    public bool Indented
    {
        get
        {
            return this.indented;
        }
        set
        {
            this.indented = value;
        }
    }

    public int IndentSize
    {
        get
        {
            return this.indentSize;
        }
        set
        {
            this.indentSize = value;
        }
    }

    public JsonWriter()
    {
        this.builder = new StringBuilder();
        this.NewLine = Environment.NewLine;
        // With the default size of 4, a member at depth 2 is indented 8 spaces.
        this.IndentSize = 4;
    }

    public override string ToString()
    {
        return this.builder.ToString();
    }

    public void WriteObject(JsonObject obj)
    {
        // An empty object writes one fixed string and returns early, so it adds no line breaks and
        // leaves indentLevel unchanged.
        if (obj.Properties.Count == 0)
        {
            this.builder.Append(StringDecoder.DecodeString("", 59168));
            return;
        }

        this.builder.Append('{');
        this.indentLevel++;
        for (int i = 0; i < obj.Properties.Count; i++)
        {
            JsonProperty property = obj.Properties[i];
            // The comma comes before the line break, so it ends the previous member's line rather
            // than starting the next one.
            if (i > 0)
            {
                this.builder.Append(',');
            }
            if (this.Indented)
            {
                this.WriteLineBreak();
            }
            this.WriteProperty(property);
        }
        // The level drops before the closing line break, so the closing brace lines up with the
        // line that holds the opening one.
        this.indentLevel--;
        if (this.Indented)
        {
            this.WriteLineBreak();
        }
        this.builder.Append(StringDecoder.DecodeString("", 62178));
    }

    public void WriteArray(JsonArray array)
    {
        this.WriteEnumerable(array.Items);
    }

    public void WriteProperty(JsonProperty property)
    {
        this.WriteKeyValue(property.Name, property.Value);
    }

    public void WriteKeyValue(string name, object value)
    {
        if (name == null)
        {
            throw new ArgumentNullException(StringDecoder.DecodeString("", 62445));
        }
        this.WriteName(name);
        this.builder.Append(':');
        // With indenting on, a pair is written as "a": 1 and without it as "a":1.
        if (this.Indented)
        {
            this.builder.Append(' ');
        }
        this.WriteValue(value);
    }

    private void WriteDictionary(IDictionary dictionary)
    {
        if (dictionary.Count == 0)
        {
            this.builder.Append(StringDecoder.DecodeString("", 63197));
            return;
        }

        this.builder.Append('{');
        this.indentLevel++;

        int count = 0;
        // Only entries with string keys are written and all others are skipped. count counts only
        // written entries, so for keys "a", 1, "b" the output has two pairs and one comma.
        foreach (DictionaryEntry dictionaryEntry in dictionary)
        {
            if (dictionaryEntry.Key is string)
            {
                if (count++ > 0)
                {
                    this.builder.Append(',');
                }
                if (this.Indented)
                {
                    this.WriteLineBreak();
                }
                this.WriteKeyValue((string)dictionaryEntry.Key, dictionaryEntry.Value);
            }
        }

        this.indentLevel--;
        if (this.Indented)
        {
            this.WriteLineBreak();
        }
        this.builder.Append('}');
    }

    private void WriteEnumerable(IEnumerable items)
    {
        this.builder.Append('[');
        this.indentLevel++;

        int count = 0;
        foreach (object value in items)
        {
            if (count++ > 0)
            {
                this.builder.Append(',');
            }
            if (this.Indented)
            {
                this.WriteLineBreak();
            }
            this.WriteValue(value);
        }

        this.indentLevel--;
        // Empty arrays are not handled separately. The count check keeps them as [] with no inner
        // line break.
        if (this.Indented && count > 0)
        {
            this.WriteLineBreak();
        }
        this.builder.Append(']');
    }

    private void WriteName(string name)
    {
        this.builder.Append('"');
        this.WriteEscaped(name);
        this.builder.Append('"');
    }

    private void WriteString(string text)
    {
        this.builder.Append('"');
        this.WriteEscaped(text);
        this.builder.Append('"');
    }

    /// <summary>
    /// Escapes one character at a time. The five listed control characters map to fixed strings.
    /// Quote, slash and backslash get a backslash in front, so " becomes \". Any other character
    /// below a space is written as a prefix followed by its code in a fixed number format.
    /// </summary>
    private void WriteEscaped(string value)
    {
        int i = 0;
        while (i < value.Length)
        {
            char c = value[i];
            switch (c)
            {
                case '\b':
                case '\t':
                case '\n':
                case '\f':
                case '\r':
                    this.builder.Append((c == '\b') ? StringDecoder.DecodeString("", 59401) :
                    ((c == '\t') ? StringDecoder.DecodeString("", 57852) :
                    ((c == '\n') ? StringDecoder.DecodeString("", 62460) :
                    ((c == '\f') ? StringDecoder.DecodeString("", 62644) :
                    StringDecoder.DecodeString("", 63644)))));
                    break;
                case '"':
                case '/':
                case '\\':
                    this.builder.Append('\\');
                    this.builder.Append(c);
                    break;
                default:
                    // Characters from a space upward, including non-ASCII ones, are copied
                    // unchanged.
                    if (c >= ' ')
                    {
                        this.builder.Append(c);
                    }
                    else
                    {
                        this.builder.Append(StringDecoder.DecodeString("", 59290));
                        this.builder.Append(((int)c).ToString(StringDecoder.DecodeString("", 60192), CultureInfo.InvariantCulture));
                    }
                    break;
            }
            i++;
        }
    }

    private void WriteLineBreak()
    {
        this.WriteNewLine();
        this.WriteIndent();
    }

    private void WriteIndent()
    {
        // At level 3 with size 4, this writes 12 spaces.
        this.builder.Append(new string(' ', this.indentLevel * this.indentSize));
    }

    private void WriteNewLine()
    {
        this.builder.Append(this.newLine);
    }

    public static string FormatUtcTime(DateTime time)
    {
        // Converts to UTC first, so a local time and the matching UTC time give the same text. An
        // Unspecified kind is treated as local by ToUniversalTime.
        return time.ToUniversalTime().ToString(StringDecoder.DecodeString("", 57531));
    }

    internal static string FormatDuration(TimeSpan duration)
    {
        // Uses the default TimeSpan format, so 90 minutes becomes 01:30:00.
        return duration.ToString();
    }

    /// <summary>
    /// Current nesting depth, starting at 0. The container writers raise and lower it in matching
    /// pairs.
    /// </summary>
    private int indentLevel;

    private StringBuilder builder;

    private string newLine;

    private bool indented;

    private int indentSize;
}
