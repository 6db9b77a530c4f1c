/*
 * Shows location loading progress as text. The updater starts before the window opens and stops
 * before it closes. Each update copies GameController's progress string and skips the update while
 * Locations is null.
 */
using TMPro;

public class UIBundlesLoadingScreen : UIBaseWindow
{
    public TMP_Text progressTextElement;
    public UIUpdater progressTextUpdater;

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
