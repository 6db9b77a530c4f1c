/*
 * The hint popup of the match-3 board tutorials. The tutorial opens it as a child popup of
 * Match3PopupsRoot, slides it in and out with its UITweenMoveAnimation, and puts one localized hint
 * from the Match3 sheet in its text box.
 */
using UnityEngine;
using TMPro;

namespace Match3Engine
{
    public class UIMatch3FUEWindow : UIBaseWindow
    {
        public RectTransform textPanel;
        public TMP_Text textElement;

        public void ShowTextBox(string localizationTextKey)
        {
            textPanel.gameObject.SetActive(true);
            textElement.text = Language.Get(localizationTextKey, "Match3");
        }
    }
}
