/*
 * The popup that shows a mail. OpenMailPopup keeps the opener's callback and opens the popup; the
 * claim button closes it as accepted, and the opener's callback then claims the mail (the back key
 * closes it as denied).
 */
using System;

public class UIBaseMailPopup : UIPopupWindow
{
    public void OpenMailPopup(Mail mail, Action<PopupCallbackParameters> callback)
    {
        OpenPopup(callback);
    }

    public void OnClaimButtonClick()
    {
        CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
    }
}
