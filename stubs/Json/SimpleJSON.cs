// Stand-in for SimpleJSON (JSON.Parse -> JSONNode tree); Newtonsoft.Json does the parsing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text; throws Newtonsoft.Json.JsonReaderException on malformed text.</summary>
        public static JSONNode Parse(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JSONNode.From(JToken.ReadFrom(reader));
        }
    }

    /// <summary>A JSON value. The base class itself is the value of a missing key or index: empty, 0, false.</summary>
    public class JSONNode : IEnumerable
    {
        public virtual string Value => "";
        public virtual int Count => 0;
        public virtual JSONNode this[string key] => new JSONNode();
        public virtual JSONNode this[int index] => new JSONNode();

        public float AsFloat => (float)AsDouble;
        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public int AsInt => (int)AsDouble;
        public bool AsBool => bool.TryParse(Value, out var b) ? b : AsDouble != 0;
        public JSONObject AsObject => this as JSONObject;
        public JSONArray AsArray => this as JSONArray;

        public static implicit operator string(JSONNode node) => node?.Value;
        public override string ToString() => Value;
        IEnumerator IEnumerable.GetEnumerator() { yield break; }

        internal static JSONNode From(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var o = new JSONObject();
                    foreach (var p in (JObject)t) o.m_Items[p.Key] = From(p.Value);
                    return o;
                case JTokenType.Array:
                    var a = new JSONArray();
                    foreach (var v in (JArray)t) a.m_Items.Add(From(v));
                    return a;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JSONNumber(t.Value<double>());
                case JTokenType.Boolean:
                    return new JSONBool(t.Value<bool>());
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return new JSONNull();
                case JTokenType.String:
                    return new JSONString(t.Value<string>());
                default:
                    return new JSONString(t.ToString());
            }
        }
    }

    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal readonly Dictionary<string, JSONNode> m_Items = new Dictionary<string, JSONNode>();
        public override int Count => m_Items.Count;
        public override JSONNode this[string key] => m_Items.TryGetValue(key, out var v) ? v : new JSONNode();
        public override string Value => "";
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal readonly List<JSONNode> m_Items = new List<JSONNode>();
        public override int Count => m_Items.Count;
        public override JSONNode this[int index] => index >= 0 && index < m_Items.Count ? m_Items[index] : new JSONNode();
        public IEnumerator<JSONNode> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class JSONString : JSONNode
    {
        readonly string m_Data;
        public JSONString(string data) { m_Data = data; }
        public override string Value => m_Data;
    }

    public class JSONNumber : JSONNode
    {
        readonly double m_Data;
        public JSONNumber(double data) { m_Data = data; }
        public override string Value => m_Data.ToString("R", CultureInfo.InvariantCulture);
    }

    public class JSONBool : JSONNode
    {
        readonly bool m_Data;
        public JSONBool(bool data) { m_Data = data; }
        public override string Value => m_Data ? "true" : "false";
    }

    public class JSONNull : JSONNode
    {
        public override string Value => "null";
    }
}
