/*
 * Root of one garden tutorial overlay (a prefab loaded by UIGameFUEWindow). OnOpen keeps the
 * window it was loaded into and shows the first stage; SwitchStage shows the objects of one
 * stage (the stages list, in order) and hides the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFUEObject : MonoBehaviour
{
    public List<GameObject> stages = new List<GameObject>();

    protected UIGameFUEWindow _fueWindow;

    public virtual void OnOpen(UIGameFUEWindow fueWindow)
    {
        _fueWindow = fueWindow;
        SwitchStage(0);
    }

    protected void SwitchStage(int stage)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i] != null)
            {
                stages[i].SetActive(i == stage);
            }
        }
    }
}
