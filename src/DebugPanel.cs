/*
 * The debug panel's data: named values, each in a category, that the viewport shows as rows
 * (DebugPanelField). Log sets a value and makes its row; a category can be switched off, and with
 * ignoreDefLog the default-log category ("dlog") is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPanel : MonoBehaviour
{
    public const string DefLogCategory = "dlog";

    public class Parameter
    {
        public string category;
        public string value;
    }

    public static DebugPanel main;

    public bool ignoreDefLog;
    public readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
    public readonly Dictionary<string, bool> categories = new Dictionary<string, bool>();

    private void Awake()
    {
        main = this;
    }

    private void OnDestroy()
    {
        if (main == this)
        {
            main = null;
        }
    }

    public static bool IsDeflog(string category)
    {
        return category == DefLogCategory;
    }

    /// <summary>Sets a named value (shown as its row) in a category, switched on when new.</summary>
    public static void Log(string key, object value, string category = DefLogCategory)
    {
        if (main == null)
        {
            return;
        }
        if (!main.categories.ContainsKey(category))
        {
            main.categories[category] = true;
        }
        main.parameters[key] = new Parameter { category = category, value = value == null ? "null" : value.ToString() };
        DebugPanelViewport.AddField(key);
    }
}
