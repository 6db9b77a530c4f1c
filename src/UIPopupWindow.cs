/*
 * A window that reports how it was closed: OpenPopup keeps the opener's callback, and
 * CloseWindow(parameters) closes the window and then hands the parameters to that callback once.
 * The back key closes a popup as denied.
 */
using System;

public class UIPopupWindow : UIBaseWindow
{
    private Action<PopupCallbackParameters> _callback;

    public void OpenPopup(Action<PopupCallbackParameters> callback)
    {
        _callback = callback;
        OpenWindow();
    }

    protected void CloseWindow(PopupCallbackParameters parameters)
    {
        Action<PopupCallbackParameters> callback = _callback;
        _callback = null;
        CloseWindow();
        if (callback != null)
        {
            callback(parameters);
        }
    }

    public override void TryCloseWindowByEscapeButton()
    {
        CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Denied });
    }
}
