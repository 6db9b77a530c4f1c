// Stand-in for the SimpleJSON library (older form with JSONClass), written from the game's callers:
// a JSON array. foreach yields its JSONNode items.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private readonly List<JSONNode> _list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= _list.Count)
                    return new JSONLazyCreator(this, null);
                return _list[index];
            }
            set
            {
                if (index < 0 || index >= _list.Count)
                    Add(value);
                else
                    _list[index] = value ?? new JSONData((string)null);
            }
        }

        // A key means nothing to an array: setting appends.
        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { Add(value); }
        }

        public override int Count { get { return _list.Count; } }

        public override void Add(string key, JSONNode item)
        {
            _list.Add(item ?? new JSONData((string)null));
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Prints with no spaces, as ["a","b"]; the library's ToString writes "[ " and " ]" around
        /// the items and ", " between them, giving [ "a", "b" ].
        /// </summary>
        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _list.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                _list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
