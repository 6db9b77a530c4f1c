/*
 * One unread mail in GameUI's notifications panel. OnButtonClick opens the mail's popup (loading
 * it from Resources/MailWindows/<prefab> under GameUI the first time) and claims the mail when the
 * popup closes as accepted.
 */
using UnityEngine;

public class UIMailNotificationElement : UIObject<Mail>
{
    public void OnButtonClick()
    {
        Mail mail = Origin;
        if (mail == null)
        {
            return;
        }
        if (!UIMainController.Instance.HasWindow(mail.PrefabName))
        {
            GameObject prefab = Resources.Load<GameObject>("MailWindows/" + mail.PrefabName);
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").AddChildPopup(prefab.GetComponent<UIBaseWindow>());
        }
        UIMainController.Instance.GetWindow<UIBaseMailPopup>(mail.PrefabName).OpenMailPopup(mail, result =>
        {
            if (result.CallbackType == PopupCallbackType.Accepted)
            {
                GameController.Instance.ClaimMail(mail);
            }
        });
    }
}
