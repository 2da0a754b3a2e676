using System.Collections.Generic;
using System.Text.Json.Nodes;

/// <summary>
/// A JSON value (object, array, string, number, ...) whose parsing and writing are handed on to
/// System.Text.Json's nodes.
/// </summary>
public class JSON
{
    public enum Type
    {
        Object,
        Array
    }

    /// <summary>
    /// Null for the JSON null value.
    /// </summary>
    readonly JsonNode node;

    JSON(JsonNode node)
    {
        this.node = node;
    }

    /// <summary>
    /// Creates an empty object or array.
    /// </summary>
    public JSON(Type type)
    {
        if (type == Type.Object)
            node = new JsonObject();
        else
            node = new JsonArray();
    }

    /// <summary>
    /// Creates a string value.
    /// </summary>
    public JSON(string value)
    {
        node = JsonValue.Create(value);
    }

    /// <summary>
    /// Parses the given text into a JSON value.
    /// </summary>
    public static JSON Parse(string text)
    {
        return new JSON(JsonNode.Parse(text));
    }

    /// <summary>
    /// An object's member; a missing one reads as null.
    /// </summary>
    public JSON this[string key]
    {
        get
        {
            JsonNode member = node[key];
            return member == null ? null : new JSON(member);
        }
        set { node[key] = value?.node; }
    }

    /// <summary>
    /// An array's item.
    /// </summary>
    public JSON this[int index]
    {
        get
        {
            JsonNode item = node[index];
            return item == null ? null : new JSON(item);
        }
    }

    /// <summary>
    /// The count of an object's members or an array's items.
    /// </summary>
    public int length
    {
        get
        {
            if (node is JsonObject)
                return node.AsObject().Count;
            return node.AsArray().Count;
        }
    }

    /// <summary>
    /// Appends an item to an array.
    /// </summary>
    public void Push(JSON item)
    {
        node.AsArray().Add(item?.node);
    }

    /// <summary>
    /// Walks an object's keys.
    /// </summary>
    public IEnumerator<string> GetEnumerator()
    {
        foreach (var member in node.AsObject())
            yield return member.Key;
    }

    public static explicit operator JSON(string value)
    {
        return new JSON(value);
    }

    /// <summary>
    /// A string gives its value; a number, a boolean, an object or an array gives its JSON text.
    /// </summary>
    public static explicit operator string(JSON json)
    {
        if (json == null)
            return null;

        string text;
        if (json.node is JsonValue && json.node.AsValue().TryGetValue(out text))
            return text;

        return json.ToString();
    }

    /// <summary>
    /// Writes the value back to JSON text.
    /// </summary>
    public override string ToString()
    {
        return node == null ? "null" : node.ToJsonString();
    }
}
