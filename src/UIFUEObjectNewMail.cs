/*
 * Highlights the first mail notification by moving circleMask onto it; a click closes the overlay
 * and forwards the click to that notification.
 */
using Assets.Scripts.Quests;
using UnityEngine;

public class UIFUEObjectNewMail : UIFUEObject
{
    public Transform circleMask;

    private UIMailNotificationElement _mailNotificationElement;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);

        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        UINotificationsPanel notificationsPanel = gameWindow.notificationsPanel;

        _mailNotificationElement = notificationsPanel.GetFirstMailNotification();
        // With no mail notification the mask stays where it is, and a click only closes the
        // overlay.
        if (_mailNotificationElement != null)
        {
            circleMask.position = _mailNotificationElement.transform.position;
        }
    }

    public void OnMailClick()
    {
        _fueWindow.CloseWindow();
        
        if (_mailNotificationElement != null)
        {
            _mailNotificationElement.OnButtonClick();
        }
    }
}
