/*
 * Abstract base for JSON nodes. Parse rejects null and passes the text to a new JsonParser for
 * each call, so no parser state carries over between calls. Subclasses override Add and the Is*
 * flags, and each node keeps its own Indented setting.
 */
using System;
internal abstract class JsonNode
{
    public abstract void Add(object value);

    public static JsonNode Parse(string json)
    {
        if (json == null)
        {
            throw new ArgumentNullException(StringDecoder.DecodeString("", 62149));
        }
        return new JsonParser().Parse(json);
    }

    public virtual bool IsObject
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsArray
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsProperty
    {
        get
        {
            return false;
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

    private bool indented;
}
