/*
 * One row of a match-3 goal list: the goal's icon (chosen by task id) and its text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Match3Engine.Scripts
{
    public class UIMatch3TaskElement : MonoBehaviour
    {
        public Image icon;
        public TMP_Text text;

        public void SetTask(string taskId, string text)
        {
            this.text.text = text;
            icon.sprite = Resources.Load<Sprite>("UI/Match3/Tasks/" + taskId);
        }
    }
}
