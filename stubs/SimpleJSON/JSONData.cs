// Stand-in for the SimpleJSON library (older form with JSONClass), written from the game's callers:
// a leaf value, kept as a string and printed as a quoted string (a JSON null prints as null).
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string _value;

        public JSONData(string value) { _value = value; }
        public JSONData(int value) { AsInt = value; }

        public override string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        protected override bool IsNull { get { return _value == null; } }

        internal override void WriteTo(StringBuilder sb)
        {
            if (_value == null)
                sb.Append("null");
            else
                sb.Append('"').Append(Escape(_value)).Append('"');
        }
    }
}
