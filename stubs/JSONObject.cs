// Replaces the JSONObject JSON helper class the game scripts use, built on Newtonsoft.Json.
// A JSONObject wraps one JToken; children returned by the indexers wrap tokens of the same tree,
// so changing a child changes its parent. ToString gives compact JSON, except that a string value
// gives its bare text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject : IEnumerable
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    JToken token;

    public JSONObject() { token = new JObject(); }
    internal JSONObject(JToken t) { token = t ?? JValue.CreateNull(); }
    public JSONObject(string json) { token = Parse(json); }

    static JToken Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return JValue.CreateNull();
        try
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }
        catch (JsonException) { return JValue.CreateNull(); }
    }

    // Turns this value into an object (in place inside its parent) when fields are added to a non-object.
    JObject Obj()
    {
        if (token is JObject o) return o;
        o = new JObject();
        if (token.Parent != null) token.Replace(o);
        token = o;
        return o;
    }

    void Set(string key, JToken v) => Obj()[key] = v;

    public void AddField(string key, string v) => Set(key, v == null ? JValue.CreateNull() : new JValue(v));
    public void AddField(string key, int v) => Set(key, new JValue(v));
    public void AddField(string key, long v) => Set(key, new JValue(v));
    public void AddField(string key, float v) => Set(key, new JValue(v));
    public void AddField(string key, bool v) => Set(key, new JValue(v));
    public void AddField(string key, JSONObject v) => Set(key, v == null ? JValue.CreateNull() : v.token);

    // Collection initializer form: new JSONObject { {"pos", x} }.
    public void Add(string key, string v) => AddField(key, v);

    public IEnumerator GetEnumerator()
    {
        for (int k = 0; k < Count; k++) yield return this[k];
    }

    /// <summary>Null when the key is absent (or this is not an object).</summary>
    public JSONObject this[string key]
    {
        get
        {
            if (token is JObject o && o.TryGetValue(key, out JToken v)) return new JSONObject(v);
            return null;
        }
    }

    /// <summary>Array element, or the n-th field value of an object; null when out of range.</summary>
    public JSONObject this[int index]
    {
        get
        {
            JToken v = null;
            if (token is JArray a) { if (index >= 0 && index < a.Count) v = a[index]; }
            else if (token is JObject o) v = o.Properties().ElementAtOrDefault(index)?.Value;
            return v == null ? null : new JSONObject(v);
        }
    }

    public bool HasField(string key) => token is JObject o && o.ContainsKey(key);
    public List<string> keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : new List<string>();
    public int Count => token is JContainer c ? c.Count : 0;
    public bool IsNull => token.Type == JTokenType.Null || token.Type == JTokenType.Undefined;

    bool IsNum => token.Type == JTokenType.Integer || token.Type == JTokenType.Float;

    /// <summary>String value; numbers and bools give their text; null for objects, arrays and null.</summary>
    public string str => token.Type switch
    {
        JTokenType.String => (string)token,
        JTokenType.Integer or JTokenType.Float or JTokenType.Boolean => token.ToString(Formatting.None),
        _ => null
    };

    double Dbl()
    {
        if (IsNum) return token.Value<double>();
        if (token.Type == JTokenType.Boolean) return (bool)token ? 1 : 0;
        if (token.Type == JTokenType.String && double.TryParse((string)token, NumberStyles.Float, Inv, out double d)) return d;
        return 0;
    }

    /// <summary>Integer value; strings holding numbers are parsed, fractions truncated; 0 otherwise.</summary>
    public long i
    {
        get
        {
            if (token.Type == JTokenType.Integer) return token.Value<long>();
            if (token.Type == JTokenType.String && long.TryParse((string)token, NumberStyles.Integer, Inv, out long l)) return l;
            return (long)Dbl();
        }
    }

    public float f => (float)Dbl();

    /// <summary>Bool value; numbers are true when non-zero, strings when "true" or a non-zero number.</summary>
    public bool b => token.Type switch
    {
        JTokenType.Boolean => (bool)token,
        JTokenType.String => string.Equals((string)token, "true", StringComparison.OrdinalIgnoreCase) || Dbl() != 0,
        _ => Dbl() != 0
    };

    public int ToInt() => (int)i;
    public float ToFloat() => f;

    public decimal ToDecimal()
    {
        if (IsNum) return token.Value<decimal>();
        if (token.Type == JTokenType.String && decimal.TryParse((string)token, NumberStyles.Float, Inv, out decimal m)) return m;
        return (decimal)Dbl();
    }

    /// <summary>False for a null reference or a JSON null value.</summary>
    public static implicit operator bool(JSONObject o) => o != null && !o.IsNull;

    public override string ToString() => token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
}
