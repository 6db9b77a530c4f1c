/*
 * Force-opens the journal with escape locked when the overlay opens, and refreshes the FUE
 * elements; its click handler closes the overlay, unlocks the journal and opens the friends tab.
 */
using Assets.Scripts.Quests;

public class UIFUEObjectJournalFriends : UIFUEObject
{
    private UIQuestJournalWindow _journalWindow;
    
    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        
        _journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        
        _journalWindow.PreventWindowEscape(true);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ForceOpenJournal();
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateFUEElements();
    }

    public void OnHistoryPhotosTabClick()
    {
        _fueWindow.CloseWindow();
        _journalWindow.PreventWindowEscape(false);
        _journalWindow.OpenJournalFriendsTab(true);
    }
}
