/*
 * Moves the player between scenes and drives the start-screen flow. The Play and Facebook presses
 * both end in StartGame, which hides the start-screen buttons, resolves saves, opens the loading
 * screen, drops the Facebook login handlers and enters the game through the server. A successful
 * initial bundle load continues into the garden. Every scene change goes through Load, which opens
 * the loading screen first and uses the shared _loadingQueue flag so that a second request is
 * dropped until the first load starts. The loading screen is closed again when any scene other
 * than the garden becomes active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoSingleton<SceneLoader>
{
    public string LastSceneName = "GameStart";
    public string CurrentSceneName = string.Empty;
    /// <summary>
    /// True from the moment Load accepts a request until SceneManager.LoadScene is called; while it
    /// is set, any further Load call returns without doing anything.
    /// </summary>
    private bool _loadingQueue = false;
    /// <summary>
    /// The start-screen properties look the window up again on every read, so UIMainController and
    /// its StartScreen window must exist whenever they are used.
    /// </summary>
    public GameObject ResetButton
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").ResetButton;
        }
    }
    public GameObject CheatButton
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").CheatButton;
        }
    }
    public GameObject StartButton
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").StartButton;
        }
    }
    public GameObject FacebookButton
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").FacebookButton;
        }
    }
    public GameObject GameName
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").GameName;
        }
    }
    public GameObject Loading
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").Loading;
        }
    }
    
    /// <summary>
    /// Runs once as the singleton initializes; DontDestroyOnLoad keeps this object and its
    /// scene-change subscription alive across scene loads. The already-logged-in handler hides the
    /// Facebook button after a successful login, until StartGame removes it.
    /// </summary>
    protected override void Init()
    {
        SceneManager.activeSceneChanged += SceneManagerOnActiveSceneChanged;
        DontDestroyOnLoad(this);

        FacebookActions.InitFbSdk();
        FacebookActions.OnFbLogin += FbAlreadyLoginCallBack;
    }

    public void LoadGarden()
    {
        Load("GardenScene");
    }

    /// <summary>
    /// With at least one heart, this saves, fades and loads the match scene. With none, it opens
    /// the more-lives popup. If the player accepts while GameUI still exists, the method calls
    /// itself again, so the heart check repeats and may open the popup once more.
    /// </summary>
    public void TryStartMatch3()
    {
        UIGameWindow uiGameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (uiGameWindow != null)
        {
            uiGameWindow.ShowHUD();
        }

        int hearts = GameController.Instance.GetHearts();
        if (hearts > 0)
        {
            Assets.Scripts.Core.StorageController.Instance.SaveAll(false);
            if (FadeManager.Instance != null)
            {
                FadeManager.Instance.Fade(true, 0.6f);
            }
            Load("Match3Scene");
        }
        else
        {
            UIMoreLivesPopUp window = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            window.OpenPopup(result =>
            {
                if (UIMainController.Instance.HasWindow("GameUI") && result.CallbackType == PopupCallbackType.Accepted)
                {
                    TryStartMatch3();
                }
            } );
        }
    }

    public void StartFacebook()
    {
        Debug.LogWarning("Play FB button pressed");
        // Subscribed before the login starts so that the result reaches FbLoginCallBack. That
        // callback continues into StartGame(true) whatever the success flag is, and StartGame
        // checks the login state itself. A press after a failed login subscribes it only once.
        FacebookActions.OnFbLogin -= FbLoginCallBack;
        FacebookActions.OnFbLogin += FbLoginCallBack;
        FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.None);
    }

    public void StartGame()
    {
        Debug.LogWarning("Play button pressed");
        StartGame(false);
    }

    /// <summary>
    /// Closes the loading screen opened by Load for every scene except the garden; in the garden it
    /// stays open.
    /// </summary>
    private void SceneManagerOnActiveSceneChanged(Scene previousScene, Scene scene)
    {
        if (!"GardenScene".Equals(scene.name))
        {
            UIMainController.Instance.GetWindow("SceneLoadingScreen").CloseWindow();
        }
    }

    private void Load(string name)
    {
        if (_loadingQueue)
        {
            return;
        }

        _loadingQueue = true;
        // Both scene names change as soon as the request is accepted, before the scene has
        // actually loaded.
        LastSceneName = CurrentSceneName;
        CurrentSceneName = name;
        if (LastSceneName == "Match3Scene")
        {
            Assets.Scripts.Core.StorageController.Instance.WaitForReapply = true;
        }

        if (UIMainController.HasInstance)
        {
            UIBaseWindow sceneLoadingScreen = UIMainController.Instance.GetWindow("SceneLoadingScreen");
            if (sceneLoadingScreen != null)
            {
                sceneLoadingScreen.OpenWindow();
                // The closure keeps the coroutine waiting until the loading window reports itself
                // completely open, so the scene switch happens behind a fully shown loading
                // screen.
                StartCoroutine(LoadAfterAnimation(name, () => { return !sceneLoadingScreen.IsWindowCompletelyOpen(); }));
                return;
            }
        }

        
        // With no loading screen the scene loads at once, so the flag is cleared before loading.
        _loadingQueue = false;
        SceneManager.LoadScene(name);
    }

    private void FbLoginCallBack(bool succes)
    {
        StartGame(true);
    }

    private void FBLoginCallbackWebGL(bool succes)
    {
        StartGame(false);
    }

    /// <summary>
    /// fbLoginRequired is true only on the Facebook path. If that login did not take, nothing
    /// changes and the buttons stay visible for another try.
    /// </summary>
    private void StartGame(bool fbLoginRequired)
    {
        if (fbLoginRequired && !FacebookActions.IsFacebookLoggedIn())
        {
            Debug.Log("Problem with FB Login");
            return;
        }

        HideButtons();
        // Everything after hiding the buttons waits until the saves have been resolved.
        GlobalStorageController.Instance.SavesResolver.ResolveSavesOnStart(x =>
            {
                ShowLoadingScreen();
                // Removing these handlers stops later login events from running StartGame again or
                // touching start-screen buttons after the game has started.
                FacebookActions.OnFbLogin -= FbAlreadyLoginCallBack;
                FacebookActions.OnFbLogin -= FbLoginCallBack;
                FacebookActions.OnFbLogin -= FBLoginCallbackWebGL;
                if (FacebookActions.IsFacebookLoggedIn())
                {
                    FacebookActions.FacebookGetFriendsList();
                }
                Assets.Scripts.Server.Server.Instance.EnterGame();
            } );
    }

    private void ContinueStartGame()
    {
        LoadGarden();
    }

    private void FbAlreadyLoginCallBack(bool success)
    {
        if (success)
        {
            FacebookButton.SetActive(false);
        }
    }

    private void OnInitialAssetsStartLoadCallback()
    {
        Debug.LogWarning("Initial bundles - show loading screen");
        UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen")
            .ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Resources);
    }

    /// <summary>
    /// On success the loading screen returns to Default mode and the garden is loaded. On failure
    /// this method switches no mode and loads no scene.
    /// </summary>
    private void OnInitialAssetsLoadCallback(bool result)
    {
        Debug.LogWarningFormat("Initial bundles loaded (result: {0})", result);
        if (result)
        {
            UIMainController.Instance
                .GetWindow<UISceneLoadingScreen>("SceneLoadingScreen")
                .ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Default);
            
            ContinueStartGame();
        }
    }

    private void HideButtons()
    {
        ResetButton.SetActive(false);
        CheatButton.SetActive(false);
        StartButton.SetActive(false);
        FacebookButton.SetActive(false);
        GameName.SetActive(false);
    }

    InitialBundlesLoader _initialBundlesLoader = new InitialBundlesLoader();
    
    public void LoadInitialBundles()
    {
        Debug.LogWarning("Start load initial bundles");
        _initialBundlesLoader.LoadInitialBundles(OnInitialAssetsStartLoadCallback, OnInitialAssetsLoadCallback);
    }

    public float GetBundlesLoadingProgressValue()
    {
        return _initialBundlesLoader.GetProgressValue();
    }

    public void ShowFacebookButton()
    {
        FacebookButton.SetActive(true);
    }
    
    public void HideFacebookButton()
    {
        FacebookButton.SetActive(false);
    }
    
    /// <summary>
    /// Checks once per frame until isAnimationPlaying returns false, then clears the flag and loads
    /// the scene.
    /// </summary>
    private System.Collections.IEnumerator LoadAfterAnimation(string name, System.Func<bool> isAnimationPlaying)
    {
        while (isAnimationPlaying.Invoke())
        {
            yield return null;
        }

        this._loadingQueue = false;
        if (ResourceManager.GetGeneralSettings().DebugMode)Debug.Log(this._loadingQueue);

        SceneManager.LoadScene(name);
    }

    private void ShowLoadingScreen()
    {
        UISceneLoadingScreen uiSceneLoadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
        if(uiSceneLoadingScreen != null)
        {
            uiSceneLoadingScreen.OpenWindow();
            uiSceneLoadingScreen.ShowRandomHintText();
        }
    }
}
