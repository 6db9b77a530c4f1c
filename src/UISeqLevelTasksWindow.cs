/*
 * The goals window between the levels of a run (LevelLoadController's sequence mode): it shows the
 * place in the run and the goals of the level to play; Play builds that level and shows the board.
 */
using Match3Engine;
using TMPro;
using UnityEngine.UI;

public class UISeqLevelTasksWindow : UITaskPanelWindow
{
    public TMP_Text sequenceText;
    public Button playButton;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        playButton.onClick.AddListener(OnPlayButtonClick);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        sequenceText.text = LevelLoadController.CurrSequenceNum + "/" + LevelLoadController.CurrSequenceLength;
        SetData(LevelLoadController.GetCurrLevelTasks());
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
