/*
 * The popup GameUI opens from the hearts counter when the hearts are full; its button closes it
 * as accepted.
 */
public class UILivesPopup : UIPopupWindow
{
    public void OnOkButtonClick()
    {
        CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
    }
}
