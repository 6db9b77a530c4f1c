/*
 * A popup whose text box shows or hides a localized string, looked up by key in the Match3 table.
 */
using UnityEngine;

using TMPro;

public class UIGameInfoWindow : UIPopupWindow
{
    public RectTransform textPanel;
    public TMP_Text textElement;

    public void ShowTextBox(string localizationTextKey)
    {
        textPanel.gameObject.SetActive(true);
        textElement.text = Language.Get(localizationTextKey, "Match3");
    }

    public void HideTextBox()
    {
        textPanel.gameObject.SetActive(false);
    }
}
