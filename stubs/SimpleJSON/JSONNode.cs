// Stand-in for the SimpleJSON library (older form with JSONClass), written from the game's callers:
// the base node with parsing, printing, value conversions and the "missing key" behaviour.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            // A key or index on a plain node gives a missing-value node here; the library's base
            // indexers return null.
            get { return new JSONLazyCreator(this, key); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual void Add(string key, JSONNode item) { }

        public virtual void Add(JSONNode item)
        {
            Add(null, item);
        }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        // "true"/"false" as written; a number counts as true when it is not 0.
        public bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(Value, out b))
                    return b;
                // Here "0" and "abc" both read as false; in the library any text that is neither
                // true/false nor empty reads as true, so "0" gives true.
                return AsDouble != 0;
            }
            set { Value = value ? "true" : "false"; }
        }

        public JSONClass AsObject { get { return this as JSONClass; } }

        public JSONArray AsArray { get { return this as JSONArray; } }

        // A missing key and a JSON null both count as null.
        protected virtual bool IsNull { get { return false; } }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            // The library counts only a missing-value node as equal to null, so a JSONData holding
            // a null value is not equal to null there, unlike here.
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            JSONNode bNode = b as JSONNode;
            bool bNull = b == null || (!ReferenceEquals(bNode, null) && bNode.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        // Null for null or empty text; malformed text throws. Numbers and true/false are kept as
        // their text, as the library stores every value as a string.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            using (JsonDocument doc = JsonDocument.Parse(text, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass cls = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        cls[p.Name] = FromElement(p.Value);
                    return cls;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Null:
                    return new JSONData((string)null);
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
