// Stand-in for the JSONObject class that the Unity project shipped as outside code: the JSON node
// the scripts read server and host messages with. Written from the scripts' calls; parsing and
// printing go through Newtonsoft.Json. Only the members the scripts use are here.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON value: object, array, string, number, bool or null. It wraps a Newtonsoft token, and a
/// node read through an indexer or list shares its parent's token, so SetField/AddField on it
/// change the parent too.
/// </summary>
public class JSONObject
{
    private readonly JToken token;

    /// <summary>
    /// An empty object.
    /// </summary>
    public JSONObject() : this(new JObject())
    {
    }

    /// <summary>
    /// Parses the text. Null, empty or malformed text gives a null node (IsNull).
    /// </summary>
    public JSONObject(string json) : this(Parse(json))
    {
    }

    /// <summary>
    /// The depth and strictness arguments are accepted and not used: the text is parsed whole.
    /// </summary>
    public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict) : this(json)
    {
    }

    private JSONObject(JToken token)
    {
        this.token = token ?? JValue.CreateNull();
    }

    private static JToken Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return JValue.CreateNull();
        }
        try
        {
            // Dates stay strings: the scripts read them back with str.
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            JToken parsed = JToken.ReadFrom(reader);
            return reader.Read() ? JValue.CreateNull() : parsed;
        }
        catch (JsonException)
        {
            return JValue.CreateNull();
        }
    }

    private static JSONObject Wrap(JToken t)
    {
        return t == null ? null : new JSONObject(t);
    }

    /// <summary>
    /// The value under key, or null when the key is missing or this is not an object.
    /// </summary>
    public JSONObject this[string key]
    {
        get { return token is JObject o ? Wrap(o[key]) : null; }
    }

    /// <summary>
    /// The index-th element of an array (or value of an object), or null when out of range.
    /// </summary>
    public JSONObject this[int index]
    {
        get
        {
            List<JSONObject> items = list;
            return items != null && index >= 0 && index < items.Count ? items[index] : null;
        }
    }

    /// <summary>
    /// The text of a string node, else null.
    /// </summary>
    public string str
    {
        get { return token.Type == JTokenType.String ? (string)token : null; }
    }

    /// <summary>
    /// A number node's value, truncated toward zero; 0 for anything else.
    /// </summary>
    public long i
    {
        get { return token.Type == JTokenType.Integer ? (long)token : IsNumber ? (long)(double)token : 0; }
    }

    /// <summary>
    /// A number node's value; 0 for anything else.
    /// </summary>
    public float f
    {
        get { return IsNumber ? (float)(double)token : 0f; }
    }

    /// <summary>
    /// A bool node's value; false for anything else.
    /// </summary>
    public bool b
    {
        get { return token.Type == JTokenType.Boolean && (bool)token; }
    }

    public bool IsNull
    {
        get { return token.Type == JTokenType.Null; }
    }

    private bool IsNumber
    {
        get { return token.Type == JTokenType.Integer || token.Type == JTokenType.Float; }
    }

    /// <summary>
    /// An array's elements or an object's values, in order; null for anything else.
    /// </summary>
    public List<JSONObject> list
    {
        get
        {
            if (token is JArray a)
            {
                var items = new List<JSONObject>();
                foreach (JToken t in a)
                {
                    items.Add(Wrap(t));
                }
                return items;
            }
            if (token is JObject o)
            {
                var items = new List<JSONObject>();
                foreach (JProperty p in o.Properties())
                {
                    items.Add(Wrap(p.Value));
                }
                return items;
            }
            return null;
        }
    }

    /// <summary>
    /// An object's keys, in order; null for anything else.
    /// </summary>
    public List<string> keys
    {
        get
        {
            if (!(token is JObject o))
            {
                return null;
            }
            var names = new List<string>();
            foreach (JProperty p in o.Properties())
            {
                names.Add(p.Name);
            }
            return names;
        }
    }

    /// <summary>
    /// Number of elements of an array or fields of an object; -1 for anything else.
    /// </summary>
    public int Count
    {
        get { return token is JContainer c ? c.Count : -1; }
    }

    public bool HasField(string key)
    {
        return token is JObject o && o.ContainsKey(key);
    }

    public void AddField(string key, string value) { Put(key, value == null ? JValue.CreateNull() : new JValue(value)); }
    public void AddField(string key, int value) { Put(key, new JValue(value)); }
    public void AddField(string key, long value) { Put(key, new JValue(value)); }
    public void AddField(string key, bool value) { Put(key, new JValue(value)); }

    /// <summary>
    /// Kept as the shortest decimal text of the float, so 1.1f prints 1.1.
    /// </summary>
    public void AddField(string key, float value)
    {
        Put(key, new JValue(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Adds the node itself, not a copy, unless it already sits in another parent.
    /// </summary>
    public void AddField(string key, JSONObject value)
    {
        Put(key, value == null ? JValue.CreateNull() : value.token);
    }

    public void SetField(string key, int value) { Put(key, new JValue(value)); }

    /// <summary>
    /// Sets key on an object (replacing an old value); on an array the value is appended.
    /// </summary>
    private void Put(string key, JToken value)
    {
        if (token is JObject o)
        {
            o[key] = value;
        }
        else if (token is JArray a)
        {
            a.Add(value);
        }
    }

    /// <summary>
    /// Compact JSON. Whole numbers print as "3"; numbers with a fraction as "1.5"; a float that
    /// came in as 3.0 prints "3.0".
    /// </summary>
    public override string ToString()
    {
        return token.ToString(Formatting.None);
    }

    public static implicit operator bool(JSONObject jo)
    {
        return (object)jo != null;
    }
}
