/*
 * Drives the in-game HUD as a singleton. It mirrors hearts, coins and stars from GameController
 * through change events that Start subscribes and OnDestroy removes. Static setters store level,
 * moves, time and score in static fields and pass them to the progress panel whenever a HUD
 * instance exists. Panels appear and disappear through UITweenMoveAnimation show and hide calls,
 * and ShowHUD and HideHUD switch the progress, settings, energy and booster panels together. The
 * task panel hides the HUD and brings it back either on a timer or on demand, and the hammer
 * button calls BlurSlots and UnblurSlots as its selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoSingleton<HUDController>
{
    public TMP_Text heartsCountTextElement;
    public TMP_Text heartsTimerTextElement;
    public TextMeshProUGUI coinsCountTextElement;
    public TextMeshProUGUI starsCounterTextElement;
    public GameObject ShufflePopup;
    public GameObject ExplosionChainPopup;

    public UIUpdater timerUpdater;

    /// <summary>
    /// When true, ShowEnergyBar, and so ShowHUD, leaves the energy panel hidden; HideEnergyBar
    /// ignores this flag.
    /// </summary>
    public static bool hiddenEnergyBar { get; set; }

    public UITweenMoveAnimation ProgressPanelTrans;
    public UITweenMoveAnimation EnergyPanelTrans;
    public UITweenMoveAnimation BoosterPanelTrans;
    public UITweenMoveAnimation SettingsPanelTrans;
    public UITweenMoveAnimation UserPanelTrans;
    public Transform CoinsDestPoint;
    public Transform KeysDestPoint;

    public UILevelProgressPanel ProgressPanel;

    public EnergyBar EnergyBarSlider;

    public HammerBoosterButton hammerButton;

    public Toggle PauseButton;
    public Button QuitButton;
    public Button BoosterButton;
	public SpriteRenderer BlackCarpet;

    //
    // Private & hidden
    //
    protected static UITaskPanelWindow _taskPanelWindow;
    /// <summary>
    /// These static fields keep the last values passed to the setters, even while no HUD instance
    /// exists.
    /// </summary>
    protected static int level = 0;
    protected static int score = 0;
    protected static int moves = 0;
    protected static float timeLeft = 0;
    /// <summary>
    /// While true, coin and star events leave their texts unchanged, and after unlocking the texts
    /// catch up only on the next event.
    /// </summary>
    protected static bool _lockUpdateProgress = false;
    /// <summary>
    /// The score bar coroutine that is running; SetScore stops it before starting another, so only
    /// one animation moves the bar at a time.
    /// </summary>
    protected static Coroutine currScoreAddCoroutine = null;
    static TweenCallback dus;

    /// <summary>
    /// Subscribes first, then fills all three displays once. Current coins and stars are passed as
    /// both Old and New because the handlers read only New.
    /// </summary>
    private void Start()
    {
        MonoSingleton<GameController>.Instance.HeartsChanged += OnHeartsChanged;
        MonoSingleton<GameController>.Instance.CoinsChanged += OnCoinsChanged;
        MonoSingleton<GameController>.Instance.StarsChanged += OnStarsChanged;

        UpdateHeartsCount();
        OnCoinsChanged(new ValueChangedArgs<int>()
                       {
                           Old = MonoSingleton<GameController>.Instance.GetCoins(), 
                           New = MonoSingleton<GameController>.Instance.GetCoins()
                       });
        OnStarsChanged(new ValueChangedArgs<int>()
                       {
                           Old = MonoSingleton<GameController>.Instance.GetStars(), 
                           New = MonoSingleton<GameController>.Instance.GetStars()
                       });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only when a GameController still exists.
        if (MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.HeartsChanged -= OnHeartsChanged;
            MonoSingleton<GameController>.Instance.CoinsChanged -= OnCoinsChanged;
            MonoSingleton<GameController>.Instance.StarsChanged -= OnStarsChanged;
        }
    }

    private void OnHeartsChanged(ValueChangedArgs<int> args)
    {
        UpdateHeartsCount();
    }

    private void OnCoinsChanged(ValueChangedArgs<int> args)
    {
        if(!_lockUpdateProgress) coinsCountTextElement.text = args.New.ToString();
    }

    private void OnStarsChanged(ValueChangedArgs<int> args)
    {
        if(!_lockUpdateProgress) starsCounterTextElement.text = args.New.ToString();
    }

    /// <summary>
    /// Writes the heart count. Below the limit, it starts the timer updater with a callback that
    /// rewrites the countdown; at the limit, it stops the updater and shows the localized full
    /// text.
    /// </summary>
    private void UpdateHeartsCount()
    {
        heartsCountTextElement.text = MonoSingleton<GameController>.Instance.GetHearts().ToString();

        if (!MonoSingleton<GameController>.Instance.IsHeartsLimitReached())
        {
            timerUpdater.StartUpdater(() => heartsTimerTextElement.text = GetHeartRecoveryTimeLeftString());
        }
        else
        {
            timerUpdater.StopUpdater();
            heartsTimerTextElement.text = Language.Get("HUD.HeartsFull", "Common");
        }
    }

    private string GetHeartRecoveryTimeLeftString()
    {
        // Reads the recovery time as seconds. For example, 125 becomes 2 minutes 5 seconds and
        // prints as "02:05"; only the minute and second parts are printed.
        TimeSpan heartRecoveryTS = new TimeSpan(0, 0, MonoSingleton<GameController>.Instance.GetHeartRecoveryTimeLeft());
        return string.Format("{0:00}:{1:00}", heartRecoveryTS.Minutes, heartRecoveryTS.Seconds);
    }

    // 
    // Lock on update progress
    //    
    public static void LockUpdateProgress(bool locked)
    {
        _lockUpdateProgress = locked;
    }

    /// <summary>
    /// StopAllCoroutines also ends a running score animation. The bar, goal slots, level and moves
    /// shown on screen are then zeroed, while the static fields keep their values.
    /// </summary>
    public static void ResetToInitialState()
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.StopAllCoroutines();

            MonoSingleton<HUDController>.Instance.EnergyBarSlider.Value = 0.0f;

            MonoSingleton<HUDController>.Instance.ProgressPanel.SetLevelNum(0);
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetMovesCount(0);
            MonoSingleton<HUDController>.Instance.ProgressPanel.ClearSlots();
        }
    }

    public static void ResetProgress()
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.ClearSlots();
        }
    }

    public static EnergyBar GetEnergyBar()
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            return MonoSingleton<HUDController>.Instance.EnergyBarSlider;
        }

        return null;
    }

	/// <summary>
	/// Shows the dark overlay and tints every sprite under cached Water items to 30% grey;
	/// UnblurSlots undoes both by resetting those sprites to plain white.
	/// </summary>
	public void BlurSlots() 
	{
        BlackCarpet.gameObject.SetActive(true);

		if (FieldAssistant.main.HasCachedItems(typeof(Water))) 
		{
			Color c = new Color(0.3f,0.3f,0.3f,1f);

			var waters = FieldAssistant.main.GetCachedItems(typeof(Water));
			foreach (var water in waters)
			{
				var wSprs = water.GetComponentsInChildren<SpriteRenderer>();
				foreach (var wSpr in wSprs)
				{
					wSpr.color = c;
				}
			}
		}
	}

	public void UnblurSlots() 
	{
        BlackCarpet.gameObject.SetActive(false);

		if (FieldAssistant.main.HasCachedItems(typeof(Water))) 
		{
			var waters = FieldAssistant.main.GetCachedItems(typeof(Water));
			foreach (var water in waters)
			{
				var wSprs = water.GetComponentsInChildren<SpriteRenderer>();
				foreach (var wSpr in wSprs)
				{
					wSpr.color = Color.white;
				}
			}
		}
	}

    public static void SetLevelNum(int levelNum)
    {
        level = levelNum;

        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetLevelNum(levelNum);
        }
    }

    public static void SetSeqLevelNum(int levelNum, int levelCount)
    {
        level = levelNum;

        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetSeqLevelNum(levelNum, levelCount);
        }
    }

    public static void SetMovesCount(int count)
    {
        moves = count;

        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetMovesCount(count);
        }
    }

    public static void SetTimeLeft(float time)
    {
        timeLeft = time;

        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetTimeLeft(timeLeft);
        }
    }

    public static void SetTimeLimitMode(bool enabled)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            MonoSingleton<HUDController>.Instance.ProgressPanel.SetTimeLimitMode(enabled);
        }
    }

    /// <summary>
    /// Adds a goal slot for chipId that starts at 0 collected out of needChips; the overload below
    /// leaves out the target count.
    /// </summary>
    public static void AddSlotToCollectPanel(int chipId, int needChips)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            UICollectTaskInfo slot = MonoSingleton<HUDController>.Instance.ProgressPanel.AddSlot(chipId);

            slot.SetData(0, needChips);
        }
    }

    public static void AddSlotToCollectPanel(int chipId)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            UICollectTaskInfo slot = MonoSingleton<HUDController>.Instance.ProgressPanel.AddSlot(chipId);

            slot.SetData(0);
        }
    }

    /// <summary>
    /// Returns a nullable value, so callers can tell a missing HUD or an unknown slot id apart from
    /// a real position.
    /// </summary>
    public static Vector3? GetCollectPanelSlotPos(int id)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            UICollectTaskInfo slot = MonoSingleton<HUDController>.Instance.ProgressPanel.GetSlot(id);

            if (slot != null)
            {
                return slot.GetPos();
            }
        }

        return null;
    }

    /// <summary>
    /// The result of GetSlot is used directly, so the slot for id must already have been added
    /// through AddSlotToCollectPanel.
    /// </summary>
    public static void SetCollectPanelSlotData(int id, int count, int need)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            UICollectTaskInfo slot = MonoSingleton<HUDController>.Instance.ProgressPanel.GetSlot(id);

            slot.SetData(count, need);
        }
    }

    public static void SetCollectPanelSlotData(int id, int count)
    {
        if (MonoSingleton<HUDController>.Instance != null)
        {
            UICollectTaskInfo slot = MonoSingleton<HUDController>.Instance.ProgressPanel.GetSlot(id);
            slot.SetData(count);
        }
    }

    /// <summary>
    /// The score is stored at once, while the bar moves toward factor over several frames.
    /// </summary>
    public static void SetScore(int newScore, float factor)
    {
        score = newScore;

        if (MonoSingleton<HUDController>.Instance != null)
        {
            if (currScoreAddCoroutine != null)
            {
                MonoSingleton<HUDController>.Instance.StopCoroutine(currScoreAddCoroutine);
            }

            currScoreAddCoroutine = MonoSingleton<HUDController>.Instance.StartCoroutine(MonoSingleton<HUDController>.Instance.SetScoreRoutine(score, factor));
        }
    }
    
    /// <summary>
    /// Each frame lerps with t = deltaTime * 10. From 0 toward 0.5 at 0.016 s per frame, the bar
    /// reads 0.08, then about 0.147. If factor is not above the current value, the loop is skipped,
    /// so the bar drops at once but rises smoothly.
    /// </summary>
    protected IEnumerator SetScoreRoutine(int score, float factor)
    {
        while (EnergyBarSlider.Value < factor)
        {
            EnergyBarSlider.Value = Mathf.Lerp(EnergyBarSlider.Value, factor, Time.deltaTime * 10.0f);
            yield return 0;
        }

        // Sets the exact target after the loop ends.
        EnergyBarSlider.Value = factor;
    }

    //
    // Common HUD
    //
    public static void ShowHUD()
    {
        MonoSingleton<HUDController>.Instance.ProgressPanelTrans.ShowElement(UIAnimationMode.Default);
        MonoSingleton<HUDController>.Instance.SettingsPanelTrans.ShowElement(UIAnimationMode.Default);

        ShowEnergyBar();
        ShowBoosterButton();
    }

    public static void HideHUD()
    {
        MonoSingleton<HUDController>.Instance.ProgressPanelTrans.HideElement(UIAnimationMode.Default);
        MonoSingleton<HUDController>.Instance.SettingsPanelTrans.HideElement(UIAnimationMode.Default);

        HideEnergyBar();
        HideBoosterButton();
    }

    /// <summary>
    /// Switches the pause and booster buttons together; each helper also checks for the HUD
    /// instance itself.
    /// </summary>
    public static void DisableButtons()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            DisablePauseButton();
            DisableBoosterButton();
        }
    }

    public static void EnableButtons()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            EnablePauseButton();
            EnableBoosterButton();
        }
    }

    /// <summary>
    /// Turns the pause toggle off before making it non-interactable, so it cannot stay on while
    /// locked. The quit button is locked along with it.
    /// </summary>
    public static void DisablePauseButton()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            MonoSingleton<HUDController>.Instance.PauseButton.isOn = false;
            MonoSingleton<HUDController>.Instance.PauseButton.interactable = false;
            MonoSingleton<HUDController>.Instance.QuitButton.interactable = false;
        }
    }

    public static void EnablePauseButton()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            MonoSingleton<HUDController>.Instance.PauseButton.interactable = true;
            MonoSingleton<HUDController>.Instance.QuitButton.interactable = true;
        }
    }

    /// <summary>
    /// Starts the popup turned 224 degrees about the view axis, then rotates it upright while
    /// scaling to 1 over 0.6 s. The start scale is not set here, so it is whatever the last hide
    /// left, 0.01.
    /// </summary>
    public static void ShowShufflePopup()
    {
        if (MonoSingleton<HUDController>.Instance)
        {
            MonoSingleton<HUDController>.Instance.ShufflePopup.SetActive(true);

            Sequence sq = DOTween.Sequence();
            MonoSingleton<HUDController>.Instance.ShufflePopup.transform.rotation = Quaternion.AngleAxis(224.0f, Vector3.forward);

            sq.Append(MonoSingleton<HUDController>.Instance.ShufflePopup.transform.DORotate(Vector3.zero, 0.6f));
            sq.Join(MonoSingleton<HUDController>.Instance.ShufflePopup.transform.DOScale(1.0f, 0.6f));
        }
    }

    /// <summary>
    /// Plays the show animation in reverse and deactivates the popup only after the tween
    /// completes.
    /// </summary>
    public static void HideShufflePopup()
    {
        if (MonoSingleton<HUDController>.Instance)
        {
            Sequence sq = DOTween.Sequence();

            sq.Append(MonoSingleton<HUDController>.Instance.ShufflePopup.transform.DORotate(Vector3.forward * 224.0f, 0.6f));
            sq.Join(MonoSingleton<HUDController>.Instance.ShufflePopup.transform.DOScale(0.01f, 0.6f));
            sq.OnComplete(() => 
            {
                MonoSingleton<HUDController>.Instance.ShufflePopup.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Spawns a new popup under the windows root and converts the world position, with depth
    /// zeroed, to a screen point through the field camera. The popup uses length to pick its scale
    /// and destroys itself afterwards.
    /// </summary>
    public static void ShowExplosionChainPopup(Vector3 pos, int length)
    {
        if (MonoSingleton<HUDController>.Instance)
        {
            GameObject popUp = GameObject.Instantiate(MonoSingleton<HUDController>.Instance.ExplosionChainPopup, UIMainController.Instance.windowsRoot, false) as GameObject;
            UIExplosionChainPopupTween popUpTween = popUp.GetComponent<UIExplosionChainPopupTween>();

            pos.z = 0.0f;
            pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(pos);
            popUpTween.pos = pos;
            popUpTween.length = length;

            popUpTween.ShowElement();
        }
    }

    /// <summary>
    /// Hides the HUD, fills and opens the task window, and schedules mHideTaskPanel by its name
    /// after 4 seconds, so renaming that method stops the automatic close.
    /// </summary>
    public static void ShowTaskPanel(int levelNum, Dictionary<string, KeyValuePair<int, int>> data, float delay)
    {
        _taskPanelWindow = UIMainController.Instance.GetWindow<UITaskPanelWindow>("TaskPanel");
        HideHUD();

        _taskPanelWindow.SetData(data);
        _taskPanelWindow.OpenWindow();
        _taskPanelWindow.GetComponent<UITweenMoveAnimation>().ShowElement(UIAnimationMode.Default);
        MonoSingleton<HUDController>.Instance.Invoke("mHideTaskPanel", 4.0f);
    }

    public static void HideTaskPanel()
    {
        MonoSingleton<HUDController>.Instance.mHideTaskPanel();
    }

    /// <summary>
    /// Restores the HUD and the field, plays the window's hide animation, and calls CloseWindow 2
    /// seconds later. Clearing the field turns the scheduled call, or any repeat, into a no-op.
    /// </summary>
    private void mHideTaskPanel()
    {
        if (_taskPanelWindow)
        {
            ShowHUD();
            MonoSingleton<FieldCamera>.Instance.ShowField();

            _taskPanelWindow.GetComponent<UITweenMoveAnimation>().HideElement(UIAnimationMode.Default);
            _taskPanelWindow.Invoke("CloseWindow", 2.0f);
            _taskPanelWindow = null;
        }
    }

    public static void ShowInventory()
    {
        MonoSingleton<HUDController>.Instance.UserPanelTrans.ShowElement(UIAnimationMode.Default);
        MonoSingleton<HUDController>.Instance.SettingsPanelTrans.ShowElement(UIAnimationMode.Default);
    }

    public static void HideInventory()
    {
        MonoSingleton<HUDController>.Instance.UserPanelTrans.HideElement(UIAnimationMode.Default);
        MonoSingleton<HUDController>.Instance.SettingsPanelTrans.HideElement(UIAnimationMode.Default);
    }

    // HUD elements
    public static void ShowAlice(bool happy)
    {
        UIMatch3AliceWindow alice = UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice");
        alice.ShowAlice(happy);
    }

    public static void HideAlice(bool happy)
    {
        UIMatch3AliceWindow alice = UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice");
        alice.HideAlice(happy);
    }

    /// <summary>
    /// Sets the hammer button's own lock flag: clicks then do nothing, while the Button stays
    /// interactable.
    /// </summary>
    public static void HiddenLockBoosterButton(bool locked)
    {
        if(locked) MonoSingleton<HUDController>.Instance.hammerButton.Disable();
        else MonoSingleton<HUDController>.Instance.hammerButton.Enable();
    }

    //
    // Booster button
    //
    public static void ShowBoosterButton()
    {
        // Shows the booster panel only when the hammer is unlocked; HideBoosterButton hides it
        // without any check.
        if (!MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Hammer))
        {
            MonoSingleton<HUDController>.Instance.BoosterPanelTrans.ShowElement(UIAnimationMode.Default);
        }
    }

    public static void HideBoosterButton()
    {
        MonoSingleton<HUDController>.Instance.BoosterPanelTrans.HideElement(UIAnimationMode.Default);
    }

    /// <summary>
    /// When the hammer is unlocked, this reports it to Achievements on every call, then sets
    /// interactable to match the lock state.
    /// </summary>
    public static void EnableBoosterButton()
    {
        bool locked = MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Hammer);
        if (!locked) MonoSingleton<Achievements>.Instance.BoosterUnlocked(BoosterType.Hammer);
        MonoSingleton<HUDController>.Instance.BoosterButton.interactable = !locked;
    }

    public static void DisableBoosterButton()
    {
        MonoSingleton<HUDController>.Instance.BoosterButton.interactable = false;
    }

    /// <summary>
    /// Finds the HammerBoosterButton under the booster panel instead of using the hammerButton
    /// field, then redraws its count, highlight and blur.
    /// </summary>
    public static void RefreshBoosterButton()
    {
        MonoSingleton<HUDController>.Instance.BoosterPanelTrans.gameObject.GetComponentInChildren<HammerBoosterButton>().Refresh();
    }

    //
    // Energy bar
    //
    public static void ShowEnergyBar()
    {
        if (!hiddenEnergyBar)
        {
            MonoSingleton<HUDController>.Instance.EnergyPanelTrans.ShowElement(UIAnimationMode.Default);
        }
    }

    public static void HideEnergyBar()
    {
        MonoSingleton<HUDController>.Instance.EnergyPanelTrans.HideElement(UIAnimationMode.Default);
    }
}
