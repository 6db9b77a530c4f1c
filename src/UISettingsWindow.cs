/*
 * The settings panel, a child window of GameUI. It hands itself to each language toggle under it,
 * turns on the toggle of the current language and switches the language when another toggle is
 * turned on. The back key returns GameUI to its default panel, as the panel's close button does.
 */
public class UISettingsWindow : UIBaseWindow
{
    protected override void CreateWindow()
    {
        base.CreateWindow();
        foreach (UILanguageButton button in GetComponentsInChildren<UILanguageButton>(true))
        {
            button.SettingsWindow = this;
            button.ToggleBtn.isOn = button.gameObject.name == Language.CurrentLanguage;
            button.AddListener();
        }
    }

    public void OnSwitchLanguage(string languageKey)
    {
        if (languageKey != Language.CurrentLanguage)
        {
            Language.SwitchLanguage(languageKey);
        }
    }

    public override void TryCloseWindowByEscapeButton()
    {
        UIGameWindow gameWindow = GetComponentInParent<UIGameWindow>();
        if (gameWindow != null)
        {
            gameWindow.ShowDefaultPanel();
        }
        else
        {
            CloseWindow();
        }
    }
}
