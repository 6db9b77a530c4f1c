/*
 * Shows or hides one of two helper character poses, happy or sad, each with its own move
 * animation; hiding needs the same flag that was used to show.
 */
using UnityEngine;

public class UIMatch3AliceWindow : UIBaseWindow
{
    public UITweenMoveAnimation HappyAliceTrans;
    public UITweenMoveAnimation SadAliceTrans;

    public void ShowAlice(bool happy)
    {
        if (happy)
        {
            HappyAliceTrans.ShowElement();
        }
        else
        {
            SadAliceTrans.ShowElement();
        }
    }

    public void HideAlice(bool happy)
    {
        if (happy)
        {
            HappyAliceTrans.HideElement();
        }
        else
        {
            SadAliceTrans.HideElement();
        }
    }
}
