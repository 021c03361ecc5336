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

    /// <summary>A JSON value, kept as its text (an array's and null's are empty). A missing key's value is empty: 0.</summary>
    public class JSONNode
    {
        readonly string m_Value;

        internal JSONNode(string value = "") { m_Value = value; }

        public virtual JSONNode this[string key] => new JSONNode();

        public float AsFloat => double.TryParse(m_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (float)d : 0;
        public JSONObject AsObject => this as JSONObject;

        internal static JSONNode From(JToken t)
        {
            if (!(t is JObject o)) return new JSONNode((t as JValue)?.ToString(CultureInfo.InvariantCulture) ?? "");
            var node = new JSONObject();
            foreach (var p in o) node.m_Items[p.Key] = From(p.Value);
            return node;
        }
    }

    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal readonly Dictionary<string, JSONNode> m_Items = new Dictionary<string, JSONNode>();
        public override JSONNode this[string key] => m_Items.TryGetValue(key, out var v) ? v : new JSONNode();
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
