/*
 * The area of the debug panel that holds the rows: AddField makes a row (a DebugPanelField named
 * after its key) unless it is there, RemoveField destroys it. arial is the rows' font.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPanelViewport : MonoBehaviour
{
    public static Font arial;

    private static DebugPanelViewport _instance;
    private readonly Dictionary<string, DebugPanelField> _fields = new Dictionary<string, DebugPanelField>();

    private void Awake()
    {
        _instance = this;
        if (arial == null)
        {
            arial = new Font();
            arial.name = "Arial";
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void AddField(string key)
    {
        DebugPanelField field;
        if (_instance == null || (_instance._fields.TryGetValue(key, out field) && field != null))
        {
            return;
        }
        var row = new GameObject(key);
        row.AddComponent<RectTransform>();
        row.transform.SetParent(_instance.transform, false);
        _instance._fields[key] = row.AddComponent<DebugPanelField>();
    }

    public static void RemoveField(string key)
    {
        DebugPanelField field;
        if (_instance == null || !_instance._fields.TryGetValue(key, out field))
        {
            return;
        }
        _instance._fields.Remove(key);
        if (field != null)
        {
            Destroy(field.gameObject);
        }
    }
}
