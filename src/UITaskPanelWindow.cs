/*
 * The goal panel shown as a match-3 level begins: a row per goal (its localized text and the number
 * needed). HUDController fills it, opens it and closes it again.
 */
using System.Collections.Generic;
using Match3Engine.Scripts;
using UnityEngine;

public class UITaskPanelWindow : UIBaseWindow
{
    public Transform tasksContainer;
    public UIMatch3TaskElement taskElementPrefab;

    private readonly List<UIMatch3TaskElement> _elements = new List<UIMatch3TaskElement>();

    public void SetData(Dictionary<string, KeyValuePair<int, int>> data)
    {
        UIMatch3TaskWindow.FillTasks(data, tasksContainer, taskElementPrefab, _elements);
    }
}
