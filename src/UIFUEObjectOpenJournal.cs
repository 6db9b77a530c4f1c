/*
 * Two-stage journal tutorial: the journal button click moves to stage 1, locks the journal against
 * escape and opens it; the start-quest click then closes the overlay, unlocks the journal and
 * completes the first listed quest.
 */
using Assets.Scripts.Quests;
using UnityEngine;

public class UIFUEObjectOpenJournal : UIFUEObject
{
    private UIQuestJournalWindow _journalWindow;
    
    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateFUEElements();
    }

    public void OnJournalButtonClick()
    {
        SwitchStage(1);
        
        _journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        
        _journalWindow.PreventWindowEscape(true);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenJournal();
    }

    public void OnStartQuestButtonClick()
    {
        // Ignored once the overlay is hidden; _journalWindow is only set by OnJournalButtonClick,
        // which must have run first.
        if (!_fueWindow.IsWindowVisible()) return;
        
        _fueWindow.CloseWindow();
        
        _journalWindow.PreventWindowEscape(false);

        UIQuestElement questElement = _journalWindow.questsContainer.GetFirstQuestElement();
        questElement.OnButtonCompleteClick();
    }
}
