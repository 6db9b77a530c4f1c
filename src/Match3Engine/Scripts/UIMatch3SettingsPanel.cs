/*
 * The match-3 settings panel behind the HUD's pause toggle: the toggle pauses the level and shows
 * the panel, the close button leaves the level (a lost level) for the garden.
 */
using UnityEngine;

namespace Match3Engine.Scripts
{
    public class UIMatch3SettingsPanel : MonoBehaviour
    {
        public GameObject panel;

        public void OnPauseValueChanged(bool paused)
        {
            panel.SetActive(paused);
            if (SessionAssistant.main != null)
            {
                SessionAssistant.main.SetPause(paused);
            }
        }

        public void OnButtonCloseMatch3Click()
        {
            panel.SetActive(false);
            if (SessionAssistant.main != null)
            {
                SessionAssistant.main.QuitLevel();
            }
        }
    }
}
