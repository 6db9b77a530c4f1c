// Stand-in for the SimpleJSON library (older form with JSONClass), written from the game's callers:
// the node handed out for a missing key or index. It compares equal to null, reads as 0, false or
// null, and on the first write into it attaches itself (as an object, array or value) to its parent.
using System.Text;

namespace SimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly string _key;
        private JSONNode _made;

        // A null key means the node is appended to the parent (an array index past the end).
        public JSONLazyCreator(JSONNode parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        private JSONNode Attach(JSONNode node)
        {
            if (ReferenceEquals(_made, null))
            {
                _made = node;
                if (_key == null)
                    _parent.Add(node);
                else
                    _parent.Add(_key, node);
            }
            return _made;
        }

        public override JSONNode this[string key]
        {
            get { return !ReferenceEquals(_made, null) ? _made[key] : new JSONLazyCreator(this, key); }
            set { Attach(new JSONClass())[key] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return !ReferenceEquals(_made, null) ? _made[index] : new JSONLazyCreator(this, null); }
            set { Attach(new JSONArray()).Add(value); }
        }

        public override string Value
        {
            get { return ""; }
            set { Attach(new JSONData(value)).Value = value; }
        }

        public override void Add(string key, JSONNode item)
        {
            Attach(new JSONClass()).Add(key, item);
        }

        public override void Add(JSONNode item)
        {
            Attach(new JSONArray()).Add(item);
        }

        protected override bool IsNull { get { return true; } }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
