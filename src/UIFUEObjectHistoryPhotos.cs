/*
 * Drives the history photos tutorial: opening it locks the journal against escape and opens it, a
 * tab click moves to stage 1 and opens the history photos tab, and closing releases the lock.
 */
using Assets.Scripts.Quests;

public class UIFUEObjectHistoryPhotos : UIFUEObject
{
    private UIQuestJournalWindow _journalWindow;
    
    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        
        _journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        
        _journalWindow.PreventWindowEscape(true);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenJournal();
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateFUEElements();
    }

    public void OnHistoryPhotosTabClick()
    {
        SwitchStage(1);
        _journalWindow.OpenHistoryPhotosTab(true);
    }

    public void OnCloseButtonClick()
    {
        // Release the journal lock set in OnOpen before closing.
        _journalWindow.PreventWindowEscape(false);
        _fueWindow.CloseWindow();
    }
}
