/*
 * Keeps the player's persistent game state and scene life cycle together on one object that
 * survives scene loads. Counters such as hearts, coins, stars, level, boosters and mail live in
 * StorageController.Instance.Progress. Each change goes through a private Add method that edits
 * the value, usually saves, and raises a changed event with the old and new values. Start runs
 * Reset once to read progress, build subsystems and settle an unfinished level, then subscribes to
 * scene changes. Each load of GardenScene rebuilds scene objects and runs queued callbacks. Update
 * advances heart recovery, timed offers and daily challenges every frame.
 */
using Assets.Scripts.AI;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using CharacterSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameController : MonoSingleton<GameController>
{
	private Assets.Scripts.AI.AIActions _aiActions;

	private GameSettings _settings;

	private BaseCharacter _mainCharacter;

	public UnityEvent OnLoseLife;

	public Assets.Scripts.AI.AIActions Actions;

	/// <summary>
	/// Callbacks queued by AddActionOnGardenLoad. They run in order on the next load of GardenScene
	/// and the list is then cleared, so each runs once.
	/// </summary>
	private List<System.Action> _actionsOnGardenLoad = new List<System.Action>();

	/// <summary>
	/// One-shot callback for the next GardenScene load. It is cleared after it runs, and while it
	/// is set the automatic save on garden load is skipped.
	/// </summary>
	public System.Action OnGardenLoaded;

	/// <summary>
	/// Characters in the scene, keyed by BaseCharacter.characterName. Entries can be Unity objects
	/// that were destroyed, which compare equal to null, so loops over it check for null.
	/// </summary>
	private Dictionary<string, BaseCharacter> _characters = new Dictionary<string, BaseCharacter>();

	private List<AnimationObject> _animationObjects = new List<AnimationObject>();

	/// <summary>
	/// Free-form key/value strings. They are read and written through GetUserInput and
	/// SetUserInput, and GetUserInputDict exposes the live dictionary.
	/// </summary>
	private Dictionary<string, string> _userInput = new Dictionary<string, string>();

	public MailSystem MailSystem
	{
		get;
		private set;
	}

	/// <summary>
	/// Time since the last saved session, in minutes. It is set in Reset and cleared only by
	/// ResetAbsenceTime.
	/// </summary>
	public float AbsenceTimeInMinutes
	{
		get;
		private set;
	}

	public bool GameStarted
	{
		get;
		private set;
	}

	public JournalController Journal
	{
		get;
		private set;
	}

	public MagicBoxController MagicBox
	{
		get;
		private set;
	}

	public NotificationsController Notifications
	{
		get;
		private set;
	}

	public LocationController Locations
	{
		get;
		set;
	}

	public FUEController FUE
	{
		get;
		set;
	}

	public SpecialOffersController SpecialOffers
	{
		get;
		set;
	}

	public AdsController Ads
	{
		get;
		set;
	}

	public DailyChallengeSystem DailyChallenges
	{
		get;
		set;
	}

	public event GameEventDelegate<GameEventArgs> ProgressLoaded;

	public event GameEventDelegate<ValueChangedArgs<int>> HeartsChanged;

	public event GameEventDelegate<ValueChangedArgs<int>> CoinsChanged;

	public event GameEventDelegate<ValueChangedArgs<int>> StarsChanged;

	public event GameEventDelegate<ValueChangedArgs<int>> Mathc3LevelChanged;

	public event GameEventDelegate<MailEventArgs> MailAdded;

	public event GameEventDelegate<MailEventArgs> MailRemoved;

	/// <summary>
	/// DontDestroyOnLoad keeps this one instance alive across scene changes. StorageController is
	/// created here if missing because Reset, called from Start, reads progress from it.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.Actions = new Assets.Scripts.AI.AIActions();
		if (!MonoSingleton<StorageController>.HasInstance)
		{
			MonoSingleton<StorageController>.CreateInstance(false);
		}
	}

	/// <summary>
	/// Rebuilds all subsystems and reloads saved progress. Progress must be read (GetUserProgress)
	/// before the unfinished-level check and the location and character restore, because those all
	/// read the loaded data.
	/// </summary>
	public void Reset()
	{
		this.GameStarted = false;
		UnityEngine.Debug.Log("GameController reset");
		this.MailSystem = new MailSystem();
		this.Journal = new JournalController();
		this.Journal.ReadXml();
		this.MagicBox = new MagicBoxController();
		this.MagicBox.ReadXml();
		this.Notifications = new NotificationsController();
		this.FUE = new FUEController();
		this.DailyChallenges = new DailyChallengeSystem();
		this.GetUserProgress();
		SocialServices.Init();
		MonoSingleton<Achievements>.CreateInstance(true);
		this.Locations = new LocationController();
		// The started flag is saved when a level begins, so if it is still set at launch the
		// previous session left a level unfinished. That case counts as a loss: the flag and the
		// daily-challenge state are cleared and one heart is taken.
		if (this.IsMatch3LevelWasStarted())
		{
			this.Match3LevelStarted(false);
			this.DailyChallenges.StartMatch3Level(false);
			this.TrySubstractHeart("On game start");
		}
		MonoSingleton<StorageController>.Instance.ApplyLocationProgress();
		this.LoadNavigationPointsToScene();
		MonoSingleton<StorageController>.Instance.SpawnSavedCharacters();
		MonoSingleton<QuestSystem>.Instance.Initialize();
		this.GameStarted = true;
		// Journal progress is applied only when storage reports itself ready.
		if (MonoSingleton<StorageController>.Instance.isReady)
		{
			MonoSingleton<StorageController>.Instance.ApplyJournalProgress();
		}
		// The session-time difference is treated as seconds and scaled by 1/60. For example, 7200
		// seconds gives 120 minutes.
		this.AbsenceTimeInMinutes = (DateTimeUtils.GetCurrentTime() - MonoSingleton<StorageController>.Instance.GetLastSessionTime()) * 0.0166666675f;
		this.CheckForReturnBonus();
		SimpleMonoSingleton<MessagesManager>.Instance.Init();
		// If the player is already logged in, the flag is set now. Otherwise OnFbLogin sets it
		// after a later successful login.
		if (FacebookActions.IsFacebookLoggedIn())
		{
			MonoSingleton<StorageController>.Instance.Progress.EverLoginToFacebook = true;
		}
		else
		{
			FacebookActions.OnFbLogin += this.OnFbLogin;
		}
		this.FUE.ShowGardenSceneFUE();
	}

	/// <summary>
	/// Reset runs first so that Locations exists before LoadLocationAssets is called. The
	/// scene-change handler is attached only after this first setup.
	/// </summary>
	private void Start()
	{
		this.Reset();
		MonoSingleton<IapController>.CreateInstance(true);
		this.SpecialOffers = new SpecialOffersController();
		this.Ads = new AdsController();
		this.Locations.LoadLocationAssets();
		SceneManager.activeSceneChanged += this.SceneManager_activeSceneChanged;
		this.LoadStartCharactersIdles();
	}

	/// <summary>
	/// Asks every registered character's AI to load its start-of-game actions. It does nothing when
	/// no characters are registered yet.
	/// </summary>
	private void LoadStartCharactersIdles()
	{
		if (this._characters.Count == 0)
		{
			return;
		}
		foreach (KeyValuePair<string, BaseCharacter> pair in this._characters)
		{
			if (pair.Value.CharacterAI != null)
			{
				pair.Value.CharacterAI.LoadStartGameActions();
			}
		}
	}

	private void OnFbLogin(bool succes)
	{
		if (!succes)
		{
			return;
		}
		MonoSingleton<StorageController>.Instance.Progress.EverLoginToFacebook = true;
	}

	/// <summary>
	/// Runs on every active-scene change. Nearly all of it is gated on the new scene being
	/// GardenScene. Order matters: scene objects are rebuilt first, then queued actions run, then
	/// location assets load and the camera centres on the main character, and then the one-shot
	/// callback or the save runs.
	/// </summary>
	private void SceneManager_activeSceneChanged(Scene previousScene, Scene newScene)
	{
		// Clears animation objects that belonged to the previous scene, then re-creates navigation
		// points and saved characters, but only once storage is ready.
		if (newScene == SceneManager.GetSceneByName("GardenScene") && MonoSingleton<StorageController>.Instance.isReady)
		{
			this.ClearAnimationObjList();
			this.LoadNavigationPointsToScene();
			MonoSingleton<StorageController>.Instance.SpawnSavedCharacters();
			MonoSingleton<StorageController>.Instance.WaitForReapply = false;
		}
		if (newScene == SceneManager.GetSceneByName("GardenScene"))
		{
			foreach (System.Action action in this._actionsOnGardenLoad)
			{
				action();
			}
			this._actionsOnGardenLoad.Clear();
		}
		if (newScene == SceneManager.GetSceneByName("GardenScene") && this.Locations != null)
		{
			this.Locations.LoadLocationAssets();
			if (this._mainCharacter != null)
			{
				CameraController cameraController = UnityEngine.Object.FindObjectOfType<CameraController>();
				if (cameraController != null)
				{
					cameraController.MoveCameraByTargetPosition(this._mainCharacter.transform.position, cameraController.defaultLerpValue, CameraController.CommandPriority.Default);
				}
			}
		}
		// The booster selection is cleared on every return to the garden. A pending OnGardenLoaded
		// callback takes the place of the automatic SaveAll for this load.
		if (newScene == SceneManager.GetSceneByName("GardenScene"))
		{
			SimpleMonoSingleton<MessagesManager>.Instance.Init();
			this.ClearSelectedBoosters();
			if (this.OnGardenLoaded != null)
			{
				this.OnGardenLoaded();
				this.OnGardenLoaded = null;
			}
			else
			{
				MonoSingleton<StorageController>.Instance.SaveAll(false);
			}
		}
		if (newScene == SceneManager.GetSceneByName("GardenScene") && this.FUE != null)
		{
			this.FUE.ShowGardenSceneFUE();
		}
		if (newScene == SceneManager.GetSceneByName("GardenScene") && this.SpecialOffers != null)
		{
			this.SpecialOffers.UpdateSpecialOfferNotificationOnDefaultLocation();
		}
		if (newScene == SceneManager.GetSceneByName("GardenScene") && this.DailyChallenges != null)
		{
			this.DailyChallenges.LoadDailyChallengesFromServer();
		}
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			UnityEngine.Debug.Log("is after winning: " + MonoSingleton<StorageController>.Instance.Progress.WinningStreak);
		}
		// Reminders are checked only when coming from Match3Scene into GardenScene with a winning
		// streak above zero, which means right after a won level.
		if (MonoSingleton<StorageController>.Instance.Progress.WinningStreak > 0 && MonoSingleton<SceneLoader>.Instance.LastSceneName == "Match3Scene" && newScene == SceneManager.GetSceneByName("GardenScene"))
		{
			this.CheckForLevelCompletedReminders();
		}
	}

	public void Match3LevelStarted(bool started)
	{
		MonoSingleton<StorageController>.Instance.Progress.Match3LevelStarted = started;
	}

	public bool IsMatch3LevelWasStarted()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Match3LevelStarted;
	}

	/// <summary>
	/// Clears the started flag and saves before loading the garden. This keeps a deliberate quit
	/// from being treated as an unfinished level, and so costing a heart, at the next launch.
	/// </summary>
	public void QuitMatch3Level()
	{
		this.DailyChallenges.StartMatch3Level(false);
		this.Match3LevelStarted(false);
		MonoSingleton<StorageController>.Instance.SaveAll(true);
		MonoSingleton<SceneLoader>.Instance.LoadGarden();
	}

	/// <summary>
	/// The first exception stops the remaining checks. It is logged and does not propagate into the
	/// scene-change handler that calls this method.
	/// </summary>
	public void CheckForLevelCompletedReminders()
	{
		try
		{
			FacebookActions.CheckForInviteFriendsByLevelCompleted();
			FacebookActions.TryOpenFacebookReminder();
			GameReminders.CheckForRateUs();
			GameReminders.CheckForFollowUs();
		}
		catch (System.Exception exception)
		{
			Debug.LogException(exception);
		}
	}

	/// <summary>
	/// Runs every frame in a fixed order: heart recovery first, then timed offers, then timed
	/// challenges. Each step skips itself while its data or controller is not yet available.
	/// </summary>
	private void Update()
	{
		this.UpdateGame();
		this.UpdateTimedOffers();
		this.UpdateTimedChallenges();
	}

	public Dictionary<string, string> GetUserInputDict()
	{
		return this._userInput;
	}

	/// <summary>
	/// Returns an empty string for a key that was never set, so callers cannot tell a missing key
	/// from an empty value.
	/// </summary>
	public string GetUserInput(string key)
	{
		if (!this._userInput.ContainsKey(key))
		{
			return string.Empty;
		}
		return this._userInput[key];
	}

	/// <summary>
	/// An empty key is ignored. Updating an existing key only changes it in memory, while adding a
	/// new key also triggers SaveAll.
	/// </summary>
	public void SetUserInput(string key, string value)
	{
		if (key == string.Empty)
		{
			return;
		}
		if (this._userInput.ContainsKey(key))
		{
			this._userInput[key] = value;
			return;
		}
		this._userInput.Add(key, value);
		MonoSingleton<StorageController>.Instance.SaveAll(false);
	}

	public void ResetAbsenceTime()
	{
		this.AbsenceTimeInMinutes = 0f;
	}

	private List<BoosterType> _selectedBoosters = new List<BoosterType>();

	/// <summary>
	/// Reads all stored data and then raises ProgressLoaded. Analytics user info is refreshed only
	/// when an AnalyticsController exists.
	/// </summary>
	public void GetUserProgress()
	{
		MonoSingleton<StorageController>.Instance.ReadAll();
		this.InvokeProgressLoaded(new GameEventArgs());
		if (MonoSingleton<AnalyticsController>.HasInstance)
		{
			MonoSingleton<AnalyticsController>.Instance.UpdateUserInfo();
		}
	}

	/// <summary>
	/// The level is advanced before the booster reward is checked, so the unlock test sees the new
	/// level. For example, completing level 9 raises it to 10, and IsNewBoosterUnlocked is then
	/// asked about 10. The UI change values are set before AddStars and AddCoins raise their
	/// events, so listeners can read them.
	/// </summary>
	public void CompleteMatch3Level(int starsReward, int coinsReward)
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			UnityEngine.Debug.LogWarning("Complete Match3 Level");
		}
		this.AddMatch3Level();
		this.AddBoostersReward();
		UIGameWindow.LastMoneyChange = coinsReward;
		UIGameWindow.LastKeysChange = starsReward;
		this.AddStars(starsReward, false);
		this.AddCoins(coinsReward);
		MonoSingleton<StorageController>.Instance.Progress.WinningStreak++;
		MonoSingleton<StorageController>.Instance.Progress.LosingStreak = 0;
		this.FUE.TryScheduleNewFUE();
	}

	/// <summary>
	/// Clears the level-started state before taking a heart. The type string is only passed into
	/// the heart-removal log.
	/// </summary>
	public void LoseMatch3Level(string type = "")
	{
		this.DailyChallenges.StartMatch3Level(false);
		this.Match3LevelStarted(false);
		this.TrySubstractHeart(type);
	}

	public void AddActionOnGardenLoad(System.Action action)
	{
		this._actionsOnGardenLoad.Add(action);
	}

	/// <summary>
	/// Returns early if progress was never loaded. On pause it saves and schedules local
	/// notifications. On resume it checks for a return bonus against the last session time and
	/// cancels the notifications.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (MonoSingleton<StorageController>.Instance.Progress == null)
		{
			return;
		}
		if (pauseStatus)
		{
			MonoSingleton<StorageController>.Instance.SaveAll(true);
			this.Notifications.ScheduleAllLocalNotifications();
		}
		else
		{
			this.CheckForReturnBonus();
			this.Notifications.CancelAllLocalNotifications();
		}
	}

	public void OnApplicationQuit()
	{
		MonoSingleton<StorageController>.Instance.SaveAll(true);
		this.Notifications.ScheduleAllLocalNotifications();
	}

	public bool IsProgressLoaded()
	{
		return MonoSingleton<StorageController>.Instance.isReady;
	}

	/// <summary>
	/// Grants the reward only once. The received flag is set before the coins are added, and a
	/// second call returns without changing anything.
	/// </summary>
	public void AddFbRewardCoins(int amount)
	{
		if (MonoSingleton<StorageController>.Instance.Progress.FbRewardReceived)
		{
			return;
		}
		MonoSingleton<StorageController>.Instance.Progress.FbRewardReceived = true;
		this.AddRewardCoins(amount);
	}

	public void AddRewardCoins(int amount)
	{
		this.AddCoins(amount);
	}

	/// <summary>
	/// Negative amounts and amounts above the balance are refused, so the balance never goes below
	/// zero through this method. Zero is allowed. For example, with 100 coins, spending 100
	/// succeeds and leaves 0, and spending 101 fails.
	/// </summary>
	public bool TrySpendCoins(int amount)
	{
		if (amount < 0 || amount > MonoSingleton<StorageController>.Instance.Progress.Coins)
		{
			return false;
		}
		this.AddCoins(-amount);
		return true;
	}

	public int GetHearts()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Hearts;
	}

	public int GetStars()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Stars;
	}

	public int GetCoins()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Coins;
	}

	public int GetMatch3Level()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Match3Level;
	}

	/// <summary>
	/// Succeeds only with at least one heart. A success also resets the winning streak and adds one
	/// to the losing streak. With zero hearts the streaks are left alone and false is returned.
	/// </summary>
	public bool TrySubstractHeart(string type = "")
	{
		if (MonoSingleton<StorageController>.Instance.Progress.Hearts > 0)
		{
			this.RemoveOneHeart(type);
			MonoSingleton<StorageController>.Instance.Progress.WinningStreak = 0;
			MonoSingleton<StorageController>.Instance.Progress.LosingStreak++;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Negative input throws. On success the stars are removed without saving, because AddStars is
	/// called with ignoreSave set to true. The StarsChanged event is still raised.
	/// </summary>
	public bool TrySubstractStars(int starsToSubstract)
	{
		if (starsToSubstract < 0)
		{
			throw new System.Exception("stars to substract must be greater or equal than zero");
		}
		if (MonoSingleton<StorageController>.Instance.Progress.Stars >= starsToSubstract)
		{
			this.AddStars(-starsToSubstract, true);
			return true;
		}
		return false;
	}

	public int GetWinningStreakValue()
	{
		return MonoSingleton<StorageController>.Instance.Progress.WinningStreak;
	}

	public int GetLosingStreakValue()
	{
		return MonoSingleton<StorageController>.Instance.Progress.LosingStreak;
	}

	/// <summary>
	/// The limit comes from the game settings value maxHearts.
	/// </summary>
	public bool IsHeartsLimitReached()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Hearts >= ResourceManager.GetGameSettings().maxHearts;
	}

	/// <summary>
	/// This is the saved recovery time minus the current time. It is zero or negative once the
	/// timer has elapsed but UpdateHearts has not yet processed it.
	/// </summary>
	public int GetHeartRecoveryTimeLeft()
	{
		return MonoSingleton<StorageController>.Instance.Progress.NextHeartRecoveryTime - DateTimeUtils.GetCurrentTime();
	}

	public void OnChapterSwitch()
	{
		this.Locations.LoadLocationAssets();
	}

	public void AddMail(string id)
	{
		MonoSingleton<StorageController>.Instance.Progress.Mails.Add(id);
		this.InvokeMailAdded(new MailEventArgs
		{
			MailId = id
		});
	}

	/// <summary>
	/// A mail must be in the saved list unless instantMail is set, which lets mails that were never
	/// stored, such as return-bonus mails, be claimed directly. MailRemoved is raised before the
	/// rewards are granted.
	/// </summary>
	public void ClaimMail(Mail mail, bool instantMail = false)
	{
		if (!instantMail && !MonoSingleton<StorageController>.Instance.Progress.Mails.Contains(mail.Id))
		{
			return;
		}
		MonoSingleton<StorageController>.Instance.Progress.Mails.Remove(mail.Id);
		this.InvokeMailRemoved(new MailEventArgs
		{
			MailId = mail.Id
		});
		mail.ReceiveAllRewards();
	}

	public List<string> GetMailIds()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Mails;
	}

	/// <summary>
	/// Charges the configured price for the booster type and adds 3 boosters only if the coins were
	/// spent. The purchase is reported to analytics when it exists.
	/// </summary>
	public bool TryBuy3Boosters(BoosterType boosterType, bool fromMatch3 = false)
	{
		int boosterPrice = ResourceManager.GetGameSettings().GetBoosterPrice(boosterType);
		bool spent = this.TrySpendCoins(boosterPrice);
		if (spent)
		{
			this.AddBooster(boosterType, 3);
			if (MonoSingleton<AnalyticsController>.HasInstance)
			{
				MonoSingleton<AnalyticsController>.Instance.TrackBuyPowerUp(boosterType, boosterPrice, fromMatch3);
			}
		}
		return spent;
	}

	/// <summary>
	/// A booster type with no entry starts at 0 before the amount is added. This method does not
	/// save.
	/// </summary>
	public void AddBooster(BoosterType type, int amount)
	{
		if (!MonoSingleton<StorageController>.Instance.Progress.Boosters.ContainsKey(type))
		{
			MonoSingleton<StorageController>.Instance.Progress.Boosters.Add(type, 0);
		}
		MonoSingleton<StorageController>.Instance.Progress.Boosters[type] += amount;
	}

	/// <summary>
	/// Decrements and saves at once. It fails without change when the type has no entry or a count
	/// of zero.
	/// </summary>
	public bool UseBooster(BoosterType type)
	{
		if (MonoSingleton<StorageController>.Instance.Progress.Boosters.ContainsKey(type) && MonoSingleton<StorageController>.Instance.Progress.Boosters[type] > 0)
		{
			MonoSingleton<StorageController>.Instance.Progress.Boosters[type]--;
			MonoSingleton<StorageController>.Instance.SaveAll(true);
			return true;
		}
		return false;
	}

	public int GetBoosterCount(BoosterType type)
	{
		return (!MonoSingleton<StorageController>.Instance.Progress.Boosters.ContainsKey(type)) ? 0 : MonoSingleton<StorageController>.Instance.Progress.Boosters[type];
	}

	public void ClearSelectedBoosters()
	{
		this._selectedBoosters.Clear();
	}

	/// <summary>
	/// The selection holds each booster type at most once. It is cleared whenever GardenScene
	/// loads.
	/// </summary>
	public void SelectBooster(BoosterType type)
	{
		if (this._selectedBoosters.Contains(type))
		{
			return;
		}
		this._selectedBoosters.Add(type);
	}

	public void DeselectBooster(BoosterType type)
	{
		this._selectedBoosters.Remove(type);
	}

	public bool IsBoosterSelected(BoosterType type)
	{
		return this._selectedBoosters.Contains(type);
	}

	/// <summary>
	/// A booster counts as locked while the current level is below its configured minimum level.
	/// </summary>
	public bool IsBoosterLocked(BoosterType type)
	{
		return this.GetMatch3Level() < ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(type);
	}

	public bool IsAnyBoosterExists()
	{
		return MonoSingleton<StorageController>.Instance.Progress.Boosters.Any(x => x.Value > 0);
	}

	public void ClearAnimationObjList()
	{
		this._animationObjects.Clear();
	}

	/// <summary>
	/// A duplicate is logged and moved to the end of the list instead of being added twice.
	/// </summary>
	public void AddAnimationObject(AnimationObject animationObject)
	{
		if (this._animationObjects.Contains(animationObject))
		{
			this._animationObjects.Remove(animationObject);
			Debug.LogErrorFormat("This object already present in dictionary _animationObjects. ObjectName: {0}", animationObject.ObjectName);
		}
		this._animationObjects.Add(animationObject);
	}

	private void RemoveAnimationObject(AnimationObject animationObject)
	{
		if (this._animationObjects.Contains(animationObject))
		{
			this._animationObjects.Remove(animationObject);
		}
	}

	/// <summary>
	/// Returns null for a null or empty name, but an empty list when nothing matches.
	/// </summary>
	public List<AnimationObject> GetAnimationObjectByName(string objName)
	{
		if (string.IsNullOrEmpty(objName))
		{
			return null;
		}
		List<AnimationObject> matches = new List<AnimationObject>();
		foreach (AnimationObject animationObject in this._animationObjects)
		{
			if (animationObject.ObjectName == objName)
			{
				matches.Add(animationObject);
			}
		}
		return matches;
	}

	/// <summary>
	/// A null or empty name falls back to a fixed default name. Every registered, non-destroyed
	/// character whose characterName matches gets the skin.
	/// </summary>
	public void ChangeCharacterSkin(string characterName, string skinId)
	{
		if (string.IsNullOrEmpty(characterName))
		{
			characterName = "Alice";
		}
		foreach (KeyValuePair<string, BaseCharacter> pair in this._characters)
		{
			if (pair.Value == null)
			{
			}
			else if (pair.Value.characterName == characterName)
			{
				pair.Value.SetCharacterSkin(skinId);
			}
		}
	}

	/// <summary>
	/// Adding a character whose name is already registered replaces the earlier entry.
	/// </summary>
	private void AddCharacter(BaseCharacter character)
	{
		if (!this._characters.ContainsKey(character.characterName))
		{
			this._characters.Add(character.characterName, character);
		}
		else
		{
			this._characters[character.characterName] = character;
		}
	}

	/// <summary>
	/// Also removes the character from StorageController's cache, but only if it was registered.
	/// This method does not destroy the object.
	/// </summary>
	private void RemoveCharacter(BaseCharacter character)
	{
		if (!this._characters.ContainsKey(character.characterName))
		{
			return;
		}
		this._characters.Remove(character.characterName);
		MonoSingleton<StorageController>.Instance.RemoveCharacterFromCache(character);
	}

	public BaseCharacter GetCharacterByName(string charName)
	{
		if (string.IsNullOrEmpty(charName))
		{
			return null;
		}
		else
		{
			return (!this._characters.ContainsKey(charName)) ? null : this._characters[charName];
		}
	}

	public Dictionary<string, BaseCharacter> GetAllCharacters()
	{
		return this._characters;
	}

	/// <summary>
	/// If a live character is registered under the prefab name, it is reused: movement is reset, it
	/// is moved and rotated, its AI is re-enabled and its skin is set. Otherwise the prefab is
	/// loaded from the location_all bundle and instantiated. The new character is registered under
	/// its component's characterName, so reuse depends on that name matching the prefab name.
	/// </summary>
	public void CreateCharacterInScene(string characterPrefabName, Vector3 position, Vector3 rotation, bool idleEnabled = true, string skinName = "")
	{
		if (this._characters.ContainsKey(characterPrefabName) && this._characters[characterPrefabName] != null)
		{
			if (this._characters[characterPrefabName].MovementController != null)
			{
				this._characters[characterPrefabName].MovementController.ResetMovement();
			}
			this._characters[characterPrefabName].SetPosition(new Vector3(position.x, position.y, position.z));
			this._characters[characterPrefabName].SetRotation(new Vector3(rotation.x, rotation.y, rotation.z));
			if (this._characters[characterPrefabName].CharacterAI != null)
			{
				this._characters[characterPrefabName].CharacterAI.Enable(idleEnabled);
				// The character whose AI is flagged as main is remembered for camera centring when
				// GardenScene loads.
				if (this._characters[characterPrefabName].CharacterAI.MainCharacter)
				{
					this._mainCharacter = this._characters[characterPrefabName];
				}
			}
			this._characters[characterPrefabName].SetCharacterSkin(skinName);
		}
		else
		{
			GameObject prefab = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("location_all", characterPrefabName, true);
			// A missing bundle asset makes this a silent no-op.
			if (prefab == null)
			{
				return;
			}
			GameObject characterObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
			characterObject.name = characterPrefabName;
			characterObject.transform.position = new Vector3(position.x, position.y, position.z);
			characterObject.transform.rotation = Quaternion.Euler(rotation);
			BaseCharacter character = characterObject.GetComponent<BaseCharacter>();
			if (character)
			{
				if (character.CharacterAI)
				{
					character.CharacterAI.Enable(idleEnabled);
					if (character.CharacterAI.MainCharacter)
					{
						this._mainCharacter = character;
					}
				}
				character.SetCharacterSkin(skinName);
				this.AddCharacter(character);
			}
		}
	}

	/// <summary>
	/// Unregisters the character first, then destroys its GameObject. An unknown name does nothing.
	/// </summary>
	public void RemoveCharacterFromScene(string characterName)
	{
		BaseCharacter character = this.GetCharacterByName(characterName);
		if (character != null)
		{
			this.RemoveCharacter(character);
			UnityEngine.Object.Destroy(character.gameObject);
		}
	}

	/// <summary>
	/// Entries whose object was destroyed are only logged in debug mode. Live characters have their
	/// animator turned off, their AI paused and their movement reset.
	/// </summary>
	public void DisableCharacters()
	{
		Dictionary<string, BaseCharacter> allCharacters = this.GetAllCharacters();
		foreach (KeyValuePair<string, BaseCharacter> pair in allCharacters)
		{
			if (pair.Value == null)
			{
				if (ResourceManager.GetGeneralSettings().DebugMode)
				{
					Debug.LogFormat("Character {0} has in charactersList, but not been in the scene", pair);
				}
			}
			else
			{
				pair.Value.AnimController.AnimatorActivate(false);
				if (pair.Value.CharacterAI != null)
				{
					pair.Value.CharacterAI.Pause(true);
				}
				pair.Value.MovementController.ResetMovement();
			}
		}
	}

	public void EnableCharacters()
	{
		Dictionary<string, BaseCharacter> allCharacters = this.GetAllCharacters();
		foreach (KeyValuePair<string, BaseCharacter> pair in allCharacters)
		{
			if (pair.Value == null)
			{
				if (ResourceManager.GetGeneralSettings().DebugMode)
				{
					Debug.LogErrorFormat("Character {0} has in charactersList, but not been in the scene", pair);
				}
			}
			else
			{
				pair.Value.AnimController.AnimatorActivate(true);
				// The AI stays paused while ActionManager is running, so enabling characters does
				// not let idle AI interrupt a running action sequence.
				if (!MonoSingleton<ActionManager>.Instance.IsRunning && pair.Value.CharacterAI != null)
				{
					pair.Value.CharacterAI.Pause(false);
				}
			}
		}
	}

	/// <summary>
	/// Instantiates a new copy of the navigation points prefab at the origin on every call.
	/// </summary>
	public void LoadNavigationPointsToScene()
	{
		GameObject navigationPoints = ResourceManager.GetNavigationPoints();
		GameObject instance = UnityEngine.Object.Instantiate<GameObject>(navigationPoints);
		instance.transform.position = Vector3.zero;
	}

	/// <summary>
	/// Outputs the time at which hearts will be full. The next heart arrives at the saved time, and
	/// each of the remaining missing hearts after it takes one more recovery interval. For example,
	/// with max 5, 2 hearts, interval 1800 and next time T, the result is T + 1800 × 2 = T + 3600.
	/// </summary>
	public bool IsWaitingForNextHeart(out int scheduledFillingTime)
	{
		if (!MonoSingleton<StorageController>.Instance.Progress.WaitingForNextHeart)
		{
			scheduledFillingTime = 0;
			return false;
		}
		scheduledFillingTime = MonoSingleton<StorageController>.Instance.Progress.NextHeartRecoveryTime;
		scheduledFillingTime += ResourceManager.GetGameSettings().heartRecoveryTime * (ResourceManager.GetGameSettings().maxHearts - MonoSingleton<StorageController>.Instance.Progress.Hearts - 1);
		return true;
	}

	private void UpdateGame()
	{
		if (MonoSingleton<StorageController>.Instance.Progress != null)
		{
			this.UpdateHearts();
		}
	}

	private void UpdateTimedOffers()
	{
		if (this.SpecialOffers != null)
		{
			this.SpecialOffers.UpdateTimedOffers();
		}
	}

	private void UpdateTimedChallenges()
	{
		if (this.DailyChallenges != null)
		{
			this.DailyChallenges.UpdateTimedChallenges();
		}
	}

	/// <summary>
	/// While a timer is running, each elapsed interval adds one heart and moves the due time
	/// forward by one interval. The method then calls itself, so time spent away is made up one
	/// heart at a time within a single call. When not waiting and below the limit, it starts a new
	/// timer at now plus one interval.
	/// </summary>
	private void UpdateHearts()
	{
		if (MonoSingleton<StorageController>.Instance.Progress.WaitingForNextHeart)
		{
			if (MonoSingleton<StorageController>.Instance.Progress.NextHeartRecoveryTime < DateTimeUtils.GetCurrentTime())
			{
				this.AddHearts(1);
				if (!this.IsHeartsLimitReached())
				{
					MonoSingleton<StorageController>.Instance.Progress.NextHeartRecoveryTime += ResourceManager.GetGameSettings().heartRecoveryTime;
					this.UpdateHearts();
				}
			}
			// Stops the timer once the limit is reached, so the else branch starts a fresh timer
			// the next time hearts drop below the limit.
			if (this.IsHeartsLimitReached())
			{
				MonoSingleton<StorageController>.Instance.Progress.WaitingForNextHeart = false;
			}
		}
		else if (!this.IsHeartsLimitReached())
		{
			MonoSingleton<StorageController>.Instance.Progress.WaitingForNextHeart = true;
			MonoSingleton<StorageController>.Instance.Progress.NextHeartRecoveryTime = DateTimeUtils.GetCurrentTime() + ResourceManager.GetGameSettings().heartRecoveryTime;
		}
	}

	/// <summary>
	/// Does nothing at zero hearts. Otherwise it removes one heart, raises HeartsChanged and
	/// invokes OnLoseLife. This method does not save.
	/// </summary>
	public void RemoveOneHeart(string type = "")
	{
		if (MonoSingleton<StorageController>.Instance.Progress.Hearts <= 0)
		{
			return;
		}
		ValueChangedArgs<int> valueChangedArgs = new ValueChangedArgs<int>();
		valueChangedArgs.Old = MonoSingleton<StorageController>.Instance.Progress.Hearts;
		MonoSingleton<StorageController>.Instance.Progress.Hearts--;
		valueChangedArgs.New = MonoSingleton<StorageController>.Instance.Progress.Hearts;
		Debug.LogWarningFormat("Heart substracted (prev: {0}, current: {1}, type: {2})", valueChangedArgs.Old, valueChangedArgs.New, type);
		this.InvokeHeartsChanged(valueChangedArgs);
		if (this.OnLoseLife != null)
		{
			this.OnLoseLife.Invoke();
		}
	}

	/// <summary>
	/// Adds exactly the difference up to the configured maxHearts, and does nothing when hearts are
	/// already at or above it.
	/// </summary>
	public void RefillHearts()
	{
		int hearts = MonoSingleton<StorageController>.Instance.Progress.Hearts;
		if (hearts < ResourceManager.GetGameSettings().maxHearts)
		{
			int addValue = ResourceManager.GetGameSettings().maxHearts - hearts;
			this.AddHearts(addValue);
		}
	}

	/// <summary>
	/// The total is clamped to 5. For example, with 4 hearts, adding 3 becomes adding 1. A clamped
	/// or requested amount below 1 returns without saving or raising an event.
	/// </summary>
	public void AddHearts(int addValue)
	{
		if (MonoSingleton<StorageController>.Instance.Progress.Hearts + addValue > 5)
		{
			addValue = 5 - MonoSingleton<StorageController>.Instance.Progress.Hearts;
		}
		if (addValue < 1)
		{
			return;
		}
		ValueChangedArgs<int> valueChangedArgs = new ValueChangedArgs<int>();
		valueChangedArgs.Old = MonoSingleton<StorageController>.Instance.Progress.Hearts;
		MonoSingleton<StorageController>.Instance.Progress.Hearts += addValue;
		MonoSingleton<StorageController>.Instance.SaveAll(false);
		valueChangedArgs.New = MonoSingleton<StorageController>.Instance.Progress.Hearts;
		this.InvokeHeartsChanged(valueChangedArgs);
		if (MonoSingleton<AnalyticsController>.HasInstance)
		{
			MonoSingleton<AnalyticsController>.Instance.UpdateUserInfo();
		}
		if (this.Ads != null)
		{
			this.Ads.UpdateAds();
		}
	}

	/// <summary>
	/// Negative values are used for spending. Every change saves, raises CoinsChanged and refreshes
	/// analytics when it exists.
	/// </summary>
	private void AddCoins(int addValue)
	{
		ValueChangedArgs<int> valueChangedArgs = new ValueChangedArgs<int>();
		valueChangedArgs.Old = MonoSingleton<StorageController>.Instance.Progress.Coins;
		MonoSingleton<StorageController>.Instance.Progress.Coins += addValue;
		MonoSingleton<StorageController>.Instance.SaveAll(false);
		valueChangedArgs.New = MonoSingleton<StorageController>.Instance.Progress.Coins;
		this.InvokeCoinsChanged(valueChangedArgs);
		if (MonoSingleton<AnalyticsController>.HasInstance)
		{
			MonoSingleton<AnalyticsController>.Instance.UpdateUserInfo();
		}
	}

	/// <summary>
	/// When ignoreSave is set, the new total is not persisted until a later save. StarsChanged is
	/// raised either way.
	/// </summary>
	private void AddStars(int addValue, bool ignoreSave = false)
	{
		ValueChangedArgs<int> valueChangedArgs = new ValueChangedArgs<int>();
		valueChangedArgs.Old = MonoSingleton<StorageController>.Instance.Progress.Stars;
		MonoSingleton<StorageController>.Instance.Progress.Stars += addValue;
		if (!ignoreSave)
		{
			MonoSingleton<StorageController>.Instance.SaveAll(false);
		}
		valueChangedArgs.New = MonoSingleton<StorageController>.Instance.Progress.Stars;
		this.InvokeStarsChanged(valueChangedArgs);
	}

	private void AddMatch3Level()
	{
		ValueChangedArgs<int> valueChangedArgs = new ValueChangedArgs<int>();
		valueChangedArgs.Old = MonoSingleton<StorageController>.Instance.Progress.Match3Level;
		MonoSingleton<StorageController>.Instance.Progress.Match3Level++;
		MonoSingleton<StorageController>.Instance.SaveAll(false);
		valueChangedArgs.New = MonoSingleton<StorageController>.Instance.Progress.Match3Level;
		this.InvokeMathc3LevelChanged(valueChangedArgs);
	}

	/// <summary>
	/// Grants 3 boosters of a newly unlocked type and schedules that type's unlock FUE. It does
	/// nothing when the current level unlocks nothing.
	/// </summary>
	private void AddBoostersReward()
	{
		BoosterType boosterType;
		if (!ResourceManager.GetGameSettings().IsNewBoosterUnlocked(this.GetMatch3Level(), out boosterType))
		{
			return;
		}
		this.AddBooster(boosterType, 3);
		this.FUE.ScheduleFUE(this.FUE.GetUnlockBoosterFUEKey(boosterType));
	}

	/// <summary>
	/// The time since the last session is converted to days. The reward days are checked in
	/// configured order and only the first one exceeded is granted. For example, with reward days
	/// [7, 3], an absence of 8 days grants the 7-day bonus and stops there.
	/// </summary>
	private void CheckForReturnBonus()
	{
		int secondsAway = DateTimeUtils.GetCurrentTime() - MonoSingleton<StorageController>.Instance.GetLastSessionTime();
		double totalDays = new System.TimeSpan(0, 0, secondsAway).TotalDays;
		foreach (int rewardDay in ResourceManager.GetGameSettings().rewardDays)
		{
			if (totalDays > rewardDay)
			{
				this.AddReturnBonus(rewardDay);
				break;
			}
		}
	}

	/// <summary>
	/// Looks up the mail by an id built from the day count. If the popup window is not present yet,
	/// it is loaded from Resources and attached to the GameUI window. The popup's callback claims
	/// the mail with instantMail set, because the mail is not in the saved list.
	/// </summary>
	private void AddReturnBonus(int rewardDay)
	{
		Mail mail = this.MailSystem.GetMailById(string.Format("MissingFor{0}Days", rewardDay));
		if (mail == null)
		{
			return;
		}
		if (!UIMainController.Instance.HasWindow(mail.PrefabName))
		{
			GameObject popupPrefab = Resources.Load<GameObject>("MailWindows/" + mail.PrefabName);
			UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			window.AddChildPopup(popupPrefab.GetComponent<UIBaseWindow>());
		}
		UIMainController.Instance.GetWindow<UIBaseMailPopup>(mail.PrefabName).OpenMailPopup(mail, x =>
		{
			this.ClaimMail(mail, true);
		});
	}

	private void InitSchedulableFUEs()
	{
		GameSettings gameSettings = ResourceManager.GetGameSettings();
	}

	private void InvokeProgressLoaded(GameEventArgs args)
	{
		if (this.ProgressLoaded != null)
		{
			this.ProgressLoaded(args);
		}
	}

	private void InvokeHeartsChanged(ValueChangedArgs<int> args)
	{
		if (this.HeartsChanged != null)
		{
			this.HeartsChanged(args);
		}
	}

	private void InvokeCoinsChanged(ValueChangedArgs<int> args)
	{
		if (this.CoinsChanged != null)
		{
			this.CoinsChanged(args);
		}
	}

	private void InvokeStarsChanged(ValueChangedArgs<int> args)
	{
		if (this.StarsChanged != null)
		{
			this.StarsChanged(args);
		}
	}

	private void InvokeMathc3LevelChanged(ValueChangedArgs<int> args)
	{
		if (this.Mathc3LevelChanged != null)
		{
			this.Mathc3LevelChanged(args);
		}
	}

	private void InvokeMailAdded(MailEventArgs args)
	{
		if (this.MailAdded != null)
		{
			this.MailAdded(args);
		}
	}

	private void InvokeMailRemoved(MailEventArgs args)
	{
		if (this.MailRemoved != null)
		{
			this.MailRemoved(args);
		}
	}

	public ProgressData GetProgress()
	{
		return MonoSingleton<StorageController>.Instance.Progress;
	}

	/// <summary>
	/// Replaces the whole progress object in storage. Later reads here all go to the new instance.
	/// </summary>
	public void SetProgress(ProgressData data)
	{
		MonoSingleton<StorageController>.Instance.Progress = data;
	}
}
