/*
 * Holds one named JSON value. The constructor checks only the name for null, and the Name setter
 * takes any value. Add either appends to the value or replaces it. ToString copies this node's
 * Indented setting into a new JsonWriter and returns the text that writer builds.
 */
using System;
internal sealed class JsonProperty : JsonNode
{
    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public object Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }

    public override bool IsProperty
    {
        get
        {
            return true;
        }
    }

    public JsonProperty(string name)
    {
        if (name == null)
        {
            throw new ArgumentNullException(StringDecoder.DecodeString("", 63467));
        }
        this.Name = name;
    }

    public JsonProperty(string name, object value) : this(name)
    {
        this.Value = value;
    }

    /// <summary>
    /// Add(5) appends 5 when Value is a JsonArray, but when Value is 3 it replaces it, so Value
    /// becomes 5.
    /// </summary>
    public override void Add(object value)
    {
        if (this.Value is JsonArray)
        {
            ((JsonArray)this.Value).Add(value);
            return;
        }
        this.Value = value;
    }

    public override string ToString()
    {
        JsonWriter writer = new JsonWriter
        {
            Indented = this.Indented
        };
        writer.WriteProperty(this);
        return writer.ToString();
    }

    private string name;

    private object value;
}
