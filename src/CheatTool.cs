/*
 * Developer IMGUI overlay that writes a typed number into the saved progress as
 * Progress.Match3Level. Pressing Change parses the text field, ensures a Server singleton instance
 * exists and loads the local save from GlobalStorageController. It then sets the value and saves
 * it back, and the label below shows the result or why it stopped.
 */
using UnityEngine;
using SimpleJSON;

public class CheatTool : MonoBehaviour
{
    private string _match3Level = string.Empty;
    private string _status = string.Empty;

    private void OnGUI()
    {
        _match3Level = GUI.TextField(new Rect(0, 0, 100, 20), _match3Level);

        GUI.Label(new Rect(0, 60, 500, 20), _status);

        if (GUI.Button(new Rect(0, 40, 100, 20), "Change"))
        {
            int match3Level = 0;

            if(!int.TryParse(_match3Level, out match3Level))
            {
                _status = "NOT A NUMBER !";
                return;
            }

            var server = MonoSingleton<Assets.Scripts.Server.Server>.CreateInstance(true);

            GlobalStorageController gsc = GlobalStorageController.Instance;

            JSONClass localSave = gsc.LocalStorage.GetLocalSaves();

            if(localSave == null)
            {
                _status = "LOCAL SAVE HAS NOT BEEN FOUND !";
                return;
            }

            localSave["Progress"]["Match3Level"] = new JSONData(match3Level);

            gsc.LocalStorage.SaveUserProgress(localSave);

            _status = "OK !";
        }
    }
}
