/*
 * Drives the main in-game overlay: counters for hearts, coins, stars and the match-3 level, and
 * buttons that open the journal, reward box, shop, lives and video-reward popups. CreateWindow
 * subscribes to GameController's change events and fills every counter at once, or waits for
 * ProgressLoaded when storage is not ready; OnDestroy removes those handlers. Opening a
 * full-screen window hides the bottom row and tutorial arrows through HideBottomElements, and
 * ShowBottomElements or ShowHUD brings them back when that window closes. Static fields and the
 * static event hold state shared beyond one instance.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class UIGameWindow : UISimpleWindow, ILocalize
{
    /// <summary>
    /// These are static so they can be read without the window instance. PlayCoinAnimation and
    /// PlayStarAnimation set them back to 0 after starting their fly-in.
    /// </summary>
    public static int LastMoneyChange;
    public static int LastKeysChange;

    public TMP_Text heartsCountTextElement;
    public TMP_Text heartsTimerTextElement;
    public TextMeshProUGUI coinsCountTextElement;
    public TextMeshProUGUI starsCounterTextElement;
    public TMP_Text levelMatch3TextElement;
    public UIUpdater timerUpdater;
    public UIDialogueBubble dialogueBubble;
    public UIElementBaseAnimation journalButtonAnimation;
    public UIElementBaseAnimation magicBoxButtonAnimation;
    public UIElementBaseAnimation match3LevelButtonAnimation;
    public UIElementBaseAnimation topElementsAnimation;
    public UIBlackoutScreen blackoutScreen;
    public UINotificationsPanel notificationsPanel;
    public UIBuildingIconsContainer iconsContainer;
    public UICharacterIconsContainer characterIconsContainer;
    public UIQuestNotification questNotification;

    [SerializeField]
    private GameObject _gpButton;
    [SerializeField]
    private GameObject _fueJournalButton;
    [SerializeField]
    private GameObject _fueMatch3Button;
    [SerializeField]
    private GameObject _magicBoxButton;
    [SerializeField]
    private GameObject _watchAdElement;

    public Transform rewardedCoinsAnimation;
    public Transform rewardedStarsAnimation;

    public Transform CoinAnimationEndPoint;
    public Transform StarAnimationEndPoint;

    public Transform StarsAnimationStartPoint;
    public Transform CoinsAnimationStartPoint;

    private bool _isBottomElementsShown = true;
    public delegate void ProgressAnimationsCallBack();
    /// <summary>
    /// One-shot static event: AnimationsCompleted invokes it and then clears every subscriber, so a
    /// handler added here runs at most once.
    /// </summary>
    public static event ProgressAnimationsCallBack OnAnimationsCompleted;
    
    protected override void CreateWindow()
    {
        base.CreateWindow();

        // The counters read saved progress, so when StorageController is missing or not ready the
        // first fill waits for ProgressLoaded; otherwise it happens now.
        if (!StorageController.HasInstance || !StorageController.Instance.isReady)
        {
            GameController.Instance.ProgressLoaded += OnProgressLoaded;
        }
        else
        {
            UpdateElements();
        }

        // These stay subscribed for the window's whole life. OnDestroy removes them, and removing
        // the ProgressLoaded handler there does nothing when it was never added.
        GameController.Instance.HeartsChanged += OnHeartsChanged;
        GameController.Instance.CoinsChanged += OnCoinsChanged;
        GameController.Instance.StarsChanged += OnStarsChanged;
    }

    public override void TryCloseWindowByEscapeButton()
    {
        UIMainController.Instance.ShowQuitGameWindow();
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType)
        {
            case UIEventType.AdsUpdated:
                UpdateAdElements();
                break;
        }
    }

    private void OnDestroy()
    {
        // Handlers are removed only while a GameController still exists.
        if (GameController.HasInstance)
        {
            GameController.Instance.ProgressLoaded -= OnProgressLoaded;
            GameController.Instance.HeartsChanged -= OnHeartsChanged;
            GameController.Instance.CoinsChanged -= OnCoinsChanged;
            GameController.Instance.StarsChanged -= OnStarsChanged;
        }
    }

    public void OnHeartsButtonClick()
    {
        // Hearts at or above maxHearts open LivesPopup; otherwise GetMoreLives opens. For example,
        // with maxHearts 5, five hearts give LivesPopup and four give GetMoreLives.
        if (GameController.Instance.GetHearts() >= ResourceManager.GetGameSettings().maxHearts)
        {
            var livesPopup = UIMainController.Instance.GetWindow<UILivesPopup>("LivesPopup");
            livesPopup.OpenPopup(x =>
            {
            });
        }
        else
        {
            var winGetMoreLives = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            winGetMoreLives.OpenWindow();
        }
    }

    public void OnCoinsButtonClick()
    {
        var bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
        bankPopup.OpenPopup(x =>
        {
        });
    }

    public void OnStarsButtonClick()
    {
        UIMainController.Instance.GetWindow("ReceiveKeys").OpenWindow();
    }

    public void OnSettingsButtonClick()
    {
        SwitchChildWindow("Settings");
        // Settings opens as a child window with the bottom row hidden; ShowDefaultPanel restores
        // both.
        HideBottomElements();
    }

    public void OnGpButtonClick()
    {
        // When connected, the achievements list opens; otherwise the click only starts social
        // platform authentication.
        if (GplayServices.Connected)
        {
            Social.Active.ShowAchievementsUI();
        }
        else
        {
            SocialServices.SocialServicesPlatform.Authenticate(true);
        }
    }

    public void OnAdsButtonClick()
    {
        Debug.Log("OnAdsButtonClick");
        AdUnit adUnit;
        // Availability is checked again at click time, and the chosen ad unit is passed to the
        // popup. When no ad is available, the click does nothing.
        if (GameController.Instance.Ads.IsAdAvailable(AdLocation.Default, out adUnit))
        {
            UIMainController.Instance.GetWindow<UIRewardedVideoPopup>("RewardedVideo")
                .OpenWindow(adUnit);
        }
    }

    public void OnStartMatch3ButtonClick()
    {
        // The click is ignored while ActionManager reports a running action. OpenJournal and
        // OpenMagicBox use the same guard; the Force variants skip it.
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }

        // Levels above playableLevelsLimit show a restriction notice whose close callback brings
        // the bottom row back. For example, with a limit of 100, level 101 shows the notice and
        // level 100 opens TasksForLevel.
        if (GameController.Instance.GetMatch3Level() > ResourceManager.GetGameSettings().playableLevelsLimit)
        {
            var gameInfo = UIMainController.Instance.GetWindow<UIGameInfoWindow>("GameInfo");
            gameInfo.ShowTextBox("Levels_restriction_popup");
            gameInfo.OpenPopup(x =>
            {
                ShowBottomElements();
            });
        }
        else
        {
            var tasksWindow = UIMainController.Instance.GetWindow("TasksForLevel");
            tasksWindow.OpenWindow();
        }

        // This runs after either branch. In the restriction branch, the popup's close callback
        // shows the row again.
        HideBottomElements();
    }

    /// <summary>
    /// Switches the child window by an empty name and shows the full HUD. The customization
    /// callback calls this after the caller's own callback.
    /// </summary>
    public void ShowDefaultPanel()
    {
        SwitchChildWindow(string.Empty);
        ShowHUD();
    }

    public void OpenCutScene()
    {
        var dialoguePopup = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
        dialoguePopup.OpenCutScene();
        // Cut scenes hide both rows; ShowHUD brings both back.
        HideBottomElements();
        HideTopElements();
    }

    public void OpenCustomizeBuildingWindow(Building building, Action<PopupCallbackParameters> callback,
        bool freeCustomization = false)
    {
        var customizeBuildingWindow =
            UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
        // The caller's callback runs first, then the overlay is restored. The callback must not be
        // null, because it is invoked without a check.
        customizeBuildingWindow.OpenCustomizeBuildingWindow(building, x =>
        {
            callback(x);
            ShowDefaultPanel();
        },
            freeCustomization);
        HideBottomElements();
    }

    public void OpenJournal()
    {
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }

        HideBottomElements();

        var journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        journalWindow.OpenWindow();
        journalWindow.OpenQuestsTab();
    }

    /// <summary>
    /// Unlike OpenJournal, this skips the running-action check and does not select the quests tab.
    /// </summary>
    public void ForceOpenJournal()
    {
        HideBottomElements();

        var journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        journalWindow.OpenWindow();
    }

    /// <summary>
    /// Same as OpenMagicBox without the running-action check. UIMagicBoxWindow.CloseWindow calls
    /// ShowHUD on this window to bring the rows back.
    /// </summary>
    public void ForceOpenMagicBox()
    {
        HideBottomElements();

        var magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        magicBoxWindow.OpenWindow();
    }

    public void OpenMagicBox()
    {
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }

        HideBottomElements();

        var magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        magicBoxWindow.OpenWindow();
    }

    /// <summary>
    /// Only the hearts text holds localized words (the full-hearts label). The other counters are
    /// plain numbers, so only hearts are refreshed.
    /// </summary>
    public void OnLanguageSwitch()
    {
        UpdateHeartsCount();
    }

    public void ShowHUD()
    {
        ShowBottomElements();
        ShowTopElements();
    }

    public void UpdateFUEElements()
    {
        // Skipped while the window or its bottom row is hidden, so the arrows stay off.
        // ShowBottomElements recomputes them when the row comes back.
        if (IsWindowVisible() && _isBottomElementsShown)
        {
            ShowFUETutorialArrows();
        }
    }

    /// <summary>
    /// Full refresh once progress is available. The counters, the magic box button and the ad
    /// element all read GameController state.
    /// </summary>
    private void UpdateElements()
    {
        UpdateHeartsCount();
        UpdateCoinsCount();
        UpdateStarsCount();
        UpdateLevelMatch3();
        UpdateMagicBoxButtonState();
        UpdateAdElements();
    }

    private void UpdateLevelMatch3()
    {
        levelMatch3TextElement.text = GameController.Instance.GetMatch3Level().ToString();
    }

    private void UpdateHeartsCount()
    {
        heartsCountTextElement.text = GameController.Instance.GetHearts().ToString();

        // Below the limit, the updater gets a callback that rewrites the countdown text. At the
        // limit the updater stops and the localized full label is shown instead.
        if (!GameController.Instance.IsHeartsLimitReached())
        {
            timerUpdater.StartUpdater(() =>
            {
                heartsTimerTextElement.text = GetHeartRecoveryTimeLeftString();
            });
        }
        else
        {
            timerUpdater.StopUpdater();
            heartsTimerTextElement.text = Language.Get("HUD.HeartsFull");
        }
    }

    private string GetHeartRecoveryTimeLeftString()
    {
        // Seconds left become a TimeSpan printed as two-digit minutes and seconds; for example,
        // 125 gives 02:05. The Minutes component runs from 0 to 59, so whole hours are not part of
        // the text.
        var timeSpan = new TimeSpan(0, 0, GameController.Instance.GetHeartRecoveryTimeLeft());
        return $"{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
    }

    private void UpdateCoinsCount()
    {
        coinsCountTextElement.text = GameController.Instance.GetCoins().ToString();
    }

    private void UpdateStarsCount()
    {
        starsCounterTextElement.text = GameController.Instance.GetStars().ToString();
    }

    private void UpdateAdElements()
    {
        _watchAdElement.SetActive(IsAdAvailable());
    }

    /// <summary>
    /// Returns false when GameController or its Ads service is absent, so the ad element stays
    /// hidden in that case.
    /// </summary>
    private bool IsAdAvailable()
    {
        if (!GameController.HasInstance)
        {
            return false;
        }

        if (GameController.Instance.Ads == null)
        {
            return false;
        }

        return GameController.Instance.Ads.IsAdAvailable(AdLocation.Default);
    }

    private void UpdateMagicBoxButtonState()
    {
        var match3Level = GameController.Instance.GetMatch3Level();
        var minLevel = ResourceManager.GetGameSettings().magicBoxMinLevel;
        // The button shows from magicBoxMinLevel upward. For example, with a minimum of 10, level
        // 9 hides it and level 10 shows it.
        _magicBoxButton.SetActive(match3Level >= minLevel);
    }

    private void PlayCoinAnimation()
    {
        var start = CoinsAnimationStartPoint.localPosition;
        var end = CoinAnimationEndPoint.localPosition;
        // The middle control point sits a quarter of the way along x and halfway along y, with z
        // at 0. For example, start (0,0) and end (400,200) give (100,100). The three points form a
        // curved CatmullRom path.
        var halfWay = new Vector3((end.x - start.x) / 4 + start.x, start.y + (end.y - start.y) / 2);
        Vector3[] path = new[] {start, halfWay, end};

        rewardedCoinsAnimation.gameObject.SetActive(true);
        // The object flies for 1 second after a 1 second delay and is hidden on completion; 10 is
        // the path resolution.
        rewardedCoinsAnimation.DOLocalPath(path, 1f, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetDelay(1f)
            .OnComplete(() =>
            {
                rewardedCoinsAnimation.gameObject.SetActive(false);
            });
      
       
        LastMoneyChange = 0; //сброс состояния
    }

    private void PlayStarAnimation()
    {
        var start = StarsAnimationStartPoint.localPosition;
        var end = StarAnimationEndPoint.localPosition;
        // Uses the same quarter-x, half-y midpoint as the coin path.
        var halfWay = new Vector3((end.x - start.x) / 4 + start.x, start.y + (end.y - start.y) / 2);
        Vector3[] path = new[] {start, halfWay, end};
        
        rewardedStarsAnimation.gameObject.SetActive(true);
        rewardedStarsAnimation.DOLocalPath(path, 1f, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetDelay(1f)
            .OnComplete(() => 
            { 
                rewardedStarsAnimation.gameObject.SetActive(false);
            });

        LastKeysChange = 0; //сброс состояния
    }

    private void OnProgressLoaded(GameEventArgs args)
    {
        UpdateElements();
    }

    private void OnHeartsChanged(ValueChangedArgs<int> args)
    {
        UpdateHeartsCount();
    }

    private void OnCoinsChanged(ValueChangedArgs<int> args)
    {
        UpdateCoinsCount();
    }

    private void OnStarsChanged(ValueChangedArgs<int> args)
    {
        UpdateStarsCount();
    }

    /// <summary>
    /// Hides the journal, magic box and match-3 buttons, the notifications panel and both tutorial
    /// arrows. ShowBottomElements reverses each step and recomputes the arrows.
    /// </summary>
    private void HideBottomElements()
    {
        journalButtonAnimation.HideElement();
        magicBoxButtonAnimation.HideElement();
        match3LevelButtonAnimation.HideElement();
        notificationsPanel.gameObject.SetActive(false);
        _isBottomElementsShown = false;
        HideFUETutorialArrows();
    }

    private void ShowBottomElements()
    {
        journalButtonAnimation.ShowElement();
        magicBoxButtonAnimation.ShowElement();
        match3LevelButtonAnimation.ShowElement();
        notificationsPanel.gameObject.SetActive(true);
        _isBottomElementsShown = true;
        ShowFUETutorialArrows();
    }

    private void ShowFUETutorialArrows()
    {
        // The match-3 arrow takes priority. The journal arrow shows only when the match-3 arrow is
        // off and the complete-quest tutorial applies, so at most one arrow is visible.
        var shouldShowMatch3 = GameController.Instance.FUE.ShouldShowNeedKeysFUE();
        _fueMatch3Button.SetActive(shouldShowMatch3);
        _fueJournalButton.SetActive(!shouldShowMatch3 && GameController.Instance.FUE.ShouldShowCompleteQuestFUE());
    }

    private void HideFUETutorialArrows()
    {
        _fueJournalButton.SetActive(false);
        _fueMatch3Button.SetActive(false);
    }

    private void HideTopElements()
    {
        topElementsAnimation.HideElement();
        // The achievements button is shown and hidden together with the top row.
        _gpButton.SetActive(false);
    }
    
    private void ShowTopElements()
    {
        topElementsAnimation.ShowElement();
        _gpButton.SetActive(true);
    }

    protected virtual void AnimationsCompleted()
    {
        // The handler is copied to a local before the null check. The event is then cleared so
        // later completions do not call the same subscribers again.
        var handler = OnAnimationsCompleted;
        if (handler != null) handler();
        OnAnimationsCompleted = null;
    }
}
