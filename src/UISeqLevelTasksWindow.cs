/*
 * The goals window between the levels of a run (LevelLoadController's sequence mode): it shows the
 * place in the run and the goals of the level to play; Play builds that level and shows the board.
 */
using System.Collections.Generic;
using Match3Engine;
using Match3Engine.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISeqLevelTasksWindow : UIBaseWindow
{
    public TMP_Text sequenceText;
    public Transform tasksContainer;
    public UIMatch3TaskElement taskElementPrefab;
    public Button playButton;

    private readonly List<UIMatch3TaskElement> _elements = new List<UIMatch3TaskElement>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        playButton.onClick.AddListener(OnPlayButtonClick);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        sequenceText.text = LevelLoadController.CurrSequenceNum + "/" + LevelLoadController.CurrSequenceLength;
        UIMatch3TaskWindow.FillTasks(LevelLoadController.GetCurrLevelTasks(), tasksContainer, taskElementPrefab, _elements);
    }

    public void OnPlayButtonClick()
    {
        CloseWindow();
        LevelLoadController.LoadCurrLevel();
        HUDController.ShowHUD();
        if (FieldCamera.Instance != null)
        {
            FieldCamera.Instance.ShowField();
        }
    }

    /// <summary>The back key leaves the run for the garden, as a quit level.</summary>
    public override void TryCloseWindowByEscapeButton()
    {
        CloseWindow();
        if (SessionAssistant.main != null)
        {
            SessionAssistant.main.QuitLevel();
        }
    }
}
