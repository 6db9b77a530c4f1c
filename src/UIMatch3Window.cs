/*
 * Sends the back key on the match-3 screen to the settings panel's close action, but only while
 * the pause button is interactable.
 */
using Match3Engine.Scripts;
using UnityEngine;

public class UIMatch3Window : UISimpleWindow
{
    [SerializeField]
    private UIMatch3SettingsPanel _settingsPanel;

    public override void TryCloseWindowByEscapeButton()
    {
        if (HUDController.HasInstance && HUDController.Instance.PauseButton.interactable)
        {
            _settingsPanel.OnButtonCloseMatch3Click();
        }
    }
}
