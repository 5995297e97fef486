/*
 * Provides two in-memory JSON node types built on JsonNode: an array holding raw values and an
 * object holding an ordered list of JsonProperty entries. Both render themselves by handing off to
 * a JsonWriter that copies their Indented setting. The object finds a property by name with a
 * linear scan that stops at the first match, so names may repeat and lookups act on the earliest
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

sealed class JsonArray : JsonNode
{
    List<object> items;
    public List<object> Items
    {
        get { return items; }
        set
        {
            items = value;
           
        }
    }

    public override bool IsArray
    {
        get { return true; }
    }

    public JsonArray()
    {
        Items = new List<object>();
    }

    public override void Add(object value)
    {
        Items.Add(value);
    }

    public override string ToString()
    {
        // The writer copies this node's Indented flag, so the text layout follows how the node was
        // configured.
        var writer = new JsonWriter() { Indented = Indented };
        writer.WriteArray(this);

        return writer.ToString();
    }

}


sealed class JsonObject : JsonNode, IList<JsonProperty>
{


    List<JsonProperty> properties;
    public List<JsonProperty> Properties
    {
        get { return properties; }
    }

    /// <summary>
    /// Get returns null both when the name is missing and when its value is null. Set updates the
    /// first property with that name or appends a new one: setting "a" to 1 and then to 2 leaves a
    /// single "a" holding 2.
    /// </summary>
    public object this[string property]
    {
        get
        {
            var found = FindProperty(property);
            return found != null ? found.Value : null;
        }
        set
        {
            var found = FindProperty(property);
            if (found != null)
            {
                found.Value = value;
            }
            else
            {
                AddProperty(property, value);
            }
        }
    }

    public JsonProperty this[int index]
    {
        get { return properties[index]; }
        set
        {
            if (value == null) throw new ArgumentNullException("property");

            properties[index] = value;
        }
    }

    public override bool IsObject
    {
        get { return true; }
    }

    public int Count
    {
        get { return properties.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    public JsonObject()
    {
        properties = new List<JsonProperty>();
    }

    public void Clear()
    {
        properties.Clear();
    }

    /// <summary>
    /// A null value is ignored, a JsonProperty is appended, an IDictionary is expanded into one
    /// property per entry, and any other type throws NotSupportedException.
    /// </summary>
    public override void Add(object value)
    {
        if (value == null) return;

        if (value is JsonProperty) Add((JsonProperty)value); 
        else if (value is IDictionary) AddDictionary((IDictionary)value); 
        else throw new NotSupportedException(string.Format("bmgvwfnlg", value.GetType()));
    }

    public void Add(JsonProperty property)
    {
        if (property == null)
            throw new ArgumentNullException("bmgveywifjgc");

        properties.Add(property);
    }

    /// <summary>
    /// Only the value is checked; the name is passed through unchanged.
    /// </summary>
    public void AddIfNotNull(string name, object value)
    {
        if (value == null) return;

        properties.Add(new JsonProperty(name, value));
    }

    public void AddProperty(string name, object value)
    {
        properties.Add(new JsonProperty(name, value));
    }

    /// <summary>
    /// Only entries whose key is a string become properties, so {"x": 1, 2: "y"} adds just "x".
    /// Entries are appended even when a property with the same name already exists.
    /// </summary>
    public void AddDictionary(IDictionary dictionary)
    {
        if (dictionary == null) return;

        var enumerator = dictionary.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var entry = (DictionaryEntry)enumerator.Current;
                if (entry.Key is string)
                    properties.Add(new JsonProperty((string)entry.Key, entry.Value));
            }
        }
        finally
        {
            // The non-generic enumerator is disposed only when it implements IDisposable.
            var disposable = enumerator as IDisposable;
            if (disposable != null) disposable.Dispose();
        }
    }

    public void AddIfNotEmpty(string name, string value)
    {
        // Both null and "" are skipped, but whitespace-only strings are added.
        if (string.IsNullOrEmpty(value)) return;

        properties.Add(new JsonProperty(name, value));
    }

    public override string ToString()
    {
        var writer = new JsonWriter() { Indented = Indented };
        writer.WriteObject(this);

        return writer.ToString();
    }

    public IEnumerator<JsonProperty> GetEnumerator()
    {
        return properties.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int IndexOf(JsonProperty item)
    {
        return properties.IndexOf(item);
    }

    public void Insert(int index, JsonProperty item)
    {
        // Rejects null for the same reason as the int indexer and Add(JsonProperty), keeping
        // inserted entries non-null.
        if (item == null) throw new ArgumentNullException("bmgvwfimgqvu");
        properties.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        properties.RemoveAt(index);
    }

    public bool Remove(JsonProperty item)
    {
        return properties.Remove(item);
    }

    public bool Contains(JsonProperty item)
    {
        return properties.Contains(item);
    }

    public void CopyTo(JsonProperty[] array, int arrayIndex)
    {
        properties.CopyTo(array, arrayIndex);
    }

    private JsonProperty FindProperty(string name)
    {
        var index = IndexOfProperty(name);
        return index > -1 ? properties[index] : null;
    }

    private int IndexOfProperty(string name)
    {
        // The scan compares names with string ==, which is case-sensitive and ordinal. With names
        // ["a", "b", "a"], looking up "a" returns 0.
        for (int index = 0; index < properties.Count; index++)
        {
            var candidate = properties[index];
            // The null check is still needed because the Properties getter exposes the live list,
            // which callers can fill with null entries.
            if (candidate != null && candidate.Name == name)
                return index;
        }

        return -1;
    }
}
