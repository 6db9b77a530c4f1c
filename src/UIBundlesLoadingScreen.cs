/*
 * Shows location loading progress as text. The updater starts before the window opens and stops
 * before it closes. Each update copies GameController's progress string and skips the update while
 * Locations is null.
 * The back key does not close it.
 */
using TMPro;

public class UIBundlesLoadingScreen : UIBaseWindow
{
    public TMP_Text progressTextElement;
    public UIUpdater progressTextUpdater;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        PreventWindowEscape(true);
    }

    public override void OpenWindow()
    {
        progressTextUpdater.StartUpdater(UpdateProgressText);

        base.OpenWindow();
    }

    public override void CloseWindow()
    {
        progressTextUpdater.StopUpdater();

        base.CloseWindow();
    }

    private void UpdateProgressText()
    {
        var locations = GameController.Instance.Locations;
        if (locations != null)
        {
            progressTextElement.text = locations.GetLoadingProgressString();
        }
    }
}
