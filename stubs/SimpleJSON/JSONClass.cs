// Stand-in for the SimpleJSON library (older form with JSONClass), written from the game's callers:
// a JSON object. foreach yields KeyValuePair<string, JSONNode> (non-generic IEnumerable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return _dict.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key);
            }
            set { _dict[key] = value ?? new JSONData((string)null); }
        }

        public override JSONNode this[int index]
        {
            get
            {
                // An index outside the entries gives a missing-value node here, and setting one
                // adds an entry under a fresh key; the library's getter returns null there and its
                // setter does nothing.
                if (index < 0 || index >= _dict.Count)
                    return new JSONLazyCreator(this, null);
                return _dict.ElementAt(index).Value;
            }
            set
            {
                if (index < 0 || index >= _dict.Count)
                    Add(value);
                else
                    this[_dict.ElementAt(index).Key] = value;
            }
        }

        public override int Count { get { return _dict.Count; } }

        // Without a key the item gets a fresh unique one.
        public override void Add(string key, JSONNode item)
        {
            this[key ?? Guid.NewGuid().ToString()] = item;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> pair in _dict)
                yield return pair;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in _dict)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                sb.Append('"').Append(Escape(pair.Key)).Append("\":");
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }
}
