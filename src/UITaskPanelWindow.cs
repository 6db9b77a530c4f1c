/*
 * The goal panel shown as a match-3 level begins: a row per goal (its localized text and the number
 * needed). HUDController fills it, opens it and closes it again. The windows before a level and
 * between the levels of a run build on it for their goal rows.
 */
using System.Collections.Generic;
using Match3Engine.Scripts;
using UnityEngine;

public class UITaskPanelWindow : UIBaseWindow
{
    public Transform tasksContainer;
    public UIMatch3TaskElement taskElementPrefab;

    private readonly List<UIMatch3TaskElement> _elements = new List<UIMatch3TaskElement>();

    /// <summary>One row per goal (its text and the number needed) under tasksContainer, replacing the earlier rows.</summary>
    public void SetData(Dictionary<string, KeyValuePair<int, int>> data)
    {
        foreach (UIMatch3TaskElement e in _elements)
        {
            if (e != null)
            {
                Destroy(e.gameObject);
            }
        }
        _elements.Clear();
        if (data == null)
        {
            return;
        }
        foreach (KeyValuePair<string, KeyValuePair<int, int>> task in data)
        {
            UIMatch3TaskElement element = Instantiate(taskElementPrefab, tasksContainer, false);
            element.gameObject.SetActive(true);
            string text = task.Value.Value > 0 ? task.Key + " " + task.Value.Value : task.Key;
            element.SetTask(task.Value.Key.ToString(), text);
            _elements.Add(element);
        }
    }
}
