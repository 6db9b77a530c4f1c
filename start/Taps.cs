/*
 * Turns an input line into what Unity's event system would deliver: "<object path> <method>
 * [argument]" calls that method on the active object's component, as a button's serialized
 * listener would; "<object path> click" presses the object's Button; "back" is the Android back key;
 * "pause" and "resume" send the application pause and resume messages;
 * "gui type <text>" types into the first IMGUI text field and "gui press <label>" presses an IMGUI
 * button (the developer overlays).
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static class Taps
    {
        public static void Apply(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }
            Debug.Log("Tap: " + line.Trim());
            if (parts[0] == "back")
            {
                Input.PressKeyForNextFrame(KeyCode.Escape);
                return;
            }
            if (parts[0] == "pause" || parts[0] == "resume")
            {
                Player.Pause(parts[0] == "pause");
                return;
            }
            if (parts[0] == "gui" && parts.Length == 3)
            {
                if (parts[1] == "type")
                {
                    GUI.SetText(0, parts[2]);
                }
                else
                {
                    GUI.Press(parts[2]);
                }
                return;
            }
            GameObject target = GameObject.Find(parts[0]);
            if (target == null || parts.Length < 2)
            {
                Debug.LogWarning("Tap: no active object " + parts[0]);
                return;
            }
            string argument = parts.Length > 2 ? parts[2] : null;
            if (parts[1] == "click" && target.GetComponent<UnityEngine.UI.Button>() != null)
            {
                target.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return;
            }
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = component.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (argument == null ? 0 : 1));
                if (method != null)
                {
                    object[] values = argument == null ? null : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
                    method.Invoke(component, values);
                    return;
                }
            }
            Debug.LogWarning("Tap: " + parts[0] + " has no method " + parts[1]);
        }

        private static object Convert(string value, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
