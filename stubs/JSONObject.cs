// Stand-in for the "JSONObject for Unity" library (global JSONObject class), written from the
// game's callers: building objects and arrays field by field and printing them as compact JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    /// <summary>
    /// A parameterless JSONObject starts here as OBJECT and prints {}; in the library its type
    /// starts as NULL, so it prints null until a field or item is added.
    /// </summary>
    private Type _type;
    // The string of a STRING, the printed number of a NUMBER, the raw JSON of a BAKED.
    private string _text;
    private bool _b;
    private readonly List<string> _keys = new List<string>();
    private readonly List<JSONObject> _list = new List<JSONObject>();

    // An empty object; it prints as {}.
    public JSONObject() : this(Type.OBJECT) { }

    public JSONObject(Type type)
    {
        _type = type;
    }

    private static JSONObject Text(Type type, string text)
    {
        JSONObject o = new JSONObject(text == null ? Type.NULL : type);
        o._text = text;
        return o;
    }

    private static JSONObject Number(IFormattable n)
    {
        return Text(Type.NUMBER, n.ToString(null, CultureInfo.InvariantCulture));
    }

    private static JSONObject Bool(bool b)
    {
        JSONObject o = new JSONObject(Type.BOOL);
        o._b = b;
        return o;
    }

    // Any value by its runtime type: numbers, bools, strings, enums (by name), JSONObjects, and
    // SimpleJSON nodes (a leaf by its string value, an object or array as its JSON).
    private static JSONObject From(object value)
    {
        switch (value)
        {
            case null:
                return new JSONObject(Type.NULL);
            case JSONObject o:
                return o;
            case string s:
                return Text(Type.STRING, s);
            case bool b:
                return Bool(b);
            case SimpleJSON.JSONData d:
                return Text(Type.STRING, d.Value);
            case SimpleJSON.JSONNode node:
                return node == null ? new JSONObject(Type.NULL) : Text(Type.BAKED, node.ToString());
            case Enum e:
                return Text(Type.STRING, e.ToString());
            case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
                return Number((IFormattable)value);
            default:
                return Text(Type.STRING, value.ToString());
        }
    }

    public void AddField(string name, JSONObject obj)
    {
        _type = Type.OBJECT;
        _keys.Add(name);
        _list.Add(obj ?? new JSONObject(Type.NULL));
    }

    public void AddField(string name, string val) { AddField(name, Text(Type.STRING, val)); }
    public void AddField(string name, int val) { AddField(name, Number(val)); }
    public void AddField(string name, float val) { AddField(name, Number(val)); }
    public void AddField(string name, bool val) { AddField(name, Bool(val)); }
    public void AddField(string name, object val) { AddField(name, From(val)); }

    public void Add(JSONObject obj)
    {
        _type = Type.ARRAY;
        _list.Add(obj ?? new JSONObject(Type.NULL));
    }

    public void Add(string str) { Add(Text(Type.STRING, str)); }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        WriteTo(sb);
        return sb.ToString();
    }

    private void WriteTo(StringBuilder sb)
    {
        switch (_type)
        {
            case Type.STRING:
                sb.Append('"').Append(SimpleJSON.JSONNode.Escape(_text)).Append('"');
                break;
            case Type.NUMBER:
            case Type.BAKED:
                sb.Append(_text);
                break;
            case Type.BOOL:
                sb.Append(_b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < _list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    sb.Append('"').Append(SimpleJSON.JSONNode.Escape(_keys[i])).Append("\":");
                    _list[i].WriteTo(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < _list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    _list[i].WriteTo(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }
}
