/*
 * The start screen ("StartScreen"): the game's name with the Start and Facebook buttons (the
 * Facebook one only while not logged in); the Reset and Cheat developer buttons only in debug
 * mode; the loading mark hidden. SceneLoader reads these objects to hide them when the game
 * starts.
 */
using UnityEngine;

public class UIStartScreenWindow : UIBaseWindow
{
    public GameObject ResetButton;
    public GameObject CheatButton;
    public GameObject StartButton;
    public GameObject FacebookButton;
    public GameObject GameName;
    public GameObject Loading;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        // A start screen placed open in the scene is shown without an OpenWindow call.
        if (gameObject.activeSelf)
        {
            ShowStartButtons();
        }
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        ShowStartButtons();
    }

    /// <summary>The back key opens the quit popup, as it does in the garden.</summary>
    public override void TryCloseWindowByEscapeButton()
    {
        UIMainController.Instance.ShowQuitGameWindow();
    }

    private void ShowStartButtons()
    {
        bool debugMode = ResourceManager.GetGeneralSettings().DebugMode;
        ResetButton.SetActive(debugMode);
        CheatButton.SetActive(debugMode);
        StartButton.SetActive(true);
        FacebookButton.SetActive(!FacebookActions.IsFacebookLoggedIn());
        GameName.SetActive(true);
        Loading.SetActive(false);
        Debug.LogFormat("Start screen shown (Start button: {0}, Facebook button: {1})", StartButton.activeSelf, FacebookButton.activeSelf);
    }
}
