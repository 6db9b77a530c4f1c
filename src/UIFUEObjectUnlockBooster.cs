/*
 * Locks the TasksForLevel window against escape before the base open runs; the booster click
 * closes the overlay, unlocks that window and forwards the click for the configured boosterType.
 */
using Assets.Scripts.Quests;

public class UIFUEObjectUnlockBooster : UIFUEObject
{
    public BoosterType boosterType;
    
    private UIMatch3TaskWindow _match3TaskWindow;
    
    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        _match3TaskWindow = UIMainController.Instance.GetWindow<UIMatch3TaskWindow>("TasksForLevel");
        
        _match3TaskWindow.PreventWindowEscape(true);
        
        base.OnOpen(fueWindow);
    }

    public void OnBoosterButtonClick()
    {
        _fueWindow.CloseWindow();
        _match3TaskWindow.PreventWindowEscape(false);
        _match3TaskWindow.OnBoosterButtonClick(boosterType);
    }
}
