/*
 * Journal window with quests, story photos, friends and historical photos tabs. Opening it clears
 * input blocks, refreshes each tab's container and disables map characters, and then syncs the
 * first-use hints. Closing it restores the game HUD and the characters. UpdateQuests rebuilds the
 * daily list and progress bar from QuestSystem counts. It keeps a static remaining-quest count so
 * it can tell that quests changed since the last update. Input blocking is tracked per quest
 * group, so overlapping blocks are released only when all of them are lifted.
 */
using UnityEngine;
using Assets.Scripts.Quests;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIQuestJournalWindow : UISimpleWindow
{
	public UIQuestsContainer questsContainer;
	public UIProgressBar dailyQuestProgress;
	public TMPro.TMP_Text DayNumberText;
	public UIStoryPhotosContainer storyPhotosContainer;
	public UIJournalFriendsContainer journalFriendsContainer;
	public UIHistoricalPhotosContainer historicalPhotosContainer;
    
    /// <summary>
    /// The day last shown; when the day changes, the quest list is emptied before it is refilled.
    /// </summary>
    private Day _lastDay;

    public Toggle _journalStoryPhotoTab;
    public Toggle _journalQuestsTab;
    [SerializeField]
    private Toggle _journalHistoryPhotosTab;
    [SerializeField]
    private Toggle _journalFriendsTab;
    public Transform giftLights;

    [SerializeField]
    private GameObject _fueJournalQuestsButton;

    [SerializeField]
    private GameObject _fueJournalQuestElement;

    /// <summary>
    /// Static, so it survives closing and reopening the window; it holds the last remaining-quest
    /// count, and 0 means nothing is recorded yet.
    /// </summary>
    private static int _prevQuestsDifference;

    public GameObject InputBlocker;

    /// <summary>
    /// Group ids of the quests that currently hold the input blocker; each id appears at most once.
    /// </summary>
    private List<string> _questBlockers = new List<string>();

    protected override void CreateWindow()
	{
		base.CreateWindow();
		questsContainer.Init();
		storyPhotosContainer.Init();
		journalFriendsContainer.Init();
		historicalPhotosContainer.Init();

        _journalQuestsTab.onValueChanged.AddListener(OnQuestsTabValueChanged);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        UnlockInput();
        UpdateQuests();
        UpdateStoryPhotos();
        UpdateJournalFriends();
        UpdateHistoricalPhotos();

        GameController.Instance.DisableCharacters();
        UpdateFUEElements();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

		// The HUD is restored only when a GameUI window is registered, but characters are
		// re-enabled in every case to undo the disable done on open.
		if(UIMainController.Instance.HasWindow("GameUI"))
		{
			UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			if(gameWindow != null)
				gameWindow.ShowHUD();
		}
			
        GameController.Instance.EnableCharacters();		
    }

    public void OpenQuestsTab(bool open = true)
    {
        // The toggle must belong to a ToggleGroup. All toggles are switched off first, so passing
        // false leaves no tab selected.
        if (_journalQuestsTab != null)
        {
            _journalQuestsTab.group.SetAllTogglesOff();
            _journalQuestsTab.isOn = open;        
        }
    }

    public void OpenHistoryPhotosTab(bool open)
    {
        if (_journalHistoryPhotosTab != null)
        {
            _journalHistoryPhotosTab.group.SetAllTogglesOff();
            _journalHistoryPhotosTab.isOn = open;
        }
    }

    public void OpenJournalFriendsTab(bool open)
    {
        if (_journalFriendsTab != null)
        {
            _journalFriendsTab.group.SetAllTogglesOff();
            _journalFriendsTab.isOn = open;
        }
    }

    public void OpenStoryPhotoTab(bool open)
    {
        if(_journalStoryPhotoTab != null)
        {
            _journalStoryPhotoTab.group.SetAllTogglesOff();
            _journalStoryPhotoTab.isOn = open;
        }
    }

    public void UpdateFUEElements()
    {
        // The quests-button hint hides while the quests tab is already open, and the quest-element
        // hint hides while input is blocked.
        var activeState = GameController.Instance.FUE.ShouldShowCompleteQuestFUE();
        _fueJournalQuestsButton.SetActive(activeState && !_journalQuestsTab.isOn);
        _fueJournalQuestElement.SetActive(activeState && !InputBlocker.activeSelf);
    }

    public int GetAllEventPackQuestCount()
    {
        return MonoSingleton<QuestSystem>.Instance.GetUnlockedEventPackQuestsCount();
    }

    public int GetAllCompletedEventPackQuestCount()
    {
        return MonoSingleton<QuestSystem>.Instance.GetUnlockedEventPackCompletedQuestsCount();
    }

    private void UpdateQuests()
	{
		Day currentDay = GetCurrentDay();

		if(_lastDay != currentDay)
		{
			_lastDay = currentDay;

			questsContainer.RemoveAllQuests();
		}

		DayNumberText.text = Language.Get("Day." + _lastDay.Id, "Quests");

        int allCompletedEventQuestCount = GetAllCompletedEventPackQuestCount();
        // Remaining quests across the day and the unlocked event packs. For example, 5 day quests
        // with 2 done plus 3 event quests with 1 done gives 5 + 3 - (2 + 1) = 5.
        int needQuests = currentDay.GetTotalQuestsCount() + GetAllEventPackQuestCount()
            - (currentDay.GetCompletedQuestsCount() + allCompletedEventQuestCount);
        // True only when the remaining count differs from the one stored at the previous update.
        var completeNewQuests = PreviosQuestCompleted(needQuests);

        questsContainer.UpdateAllTexts();

        questsContainer.RemoveCompletedQuests();
        questsContainer.AddAvalailableQuests(completeNewQuests);

        int completedQuestsCount = currentDay.GetCompletedQuestsCount();
        // Also passed to the bar: one less than the completed count, floored at 0, so 3 completed
        // gives 2.
        float previousCompletedCount = 0;

		if(completedQuestsCount > 0)
		    previousCompletedCount = completedQuestsCount - 1;
        
        int allQuestCount = currentDay.GetTotalQuestsCount();
        // With one quest left, the gift lights turn on and the bar is given one more completed
        // quest than counted, so 4 of 5 done shows as 5.
        if(needQuests == 1)
        {
            giftLights.gameObject.SetActive(true);
            completedQuestsCount++;
        }
        else
            giftLights.gameObject.SetActive(false);
        
        dailyQuestProgress.SetData(allQuestCount, completedQuestsCount, previousCompletedCount, completeNewQuests);
	}

    private void UpdateStoryPhotos()
	{
		storyPhotosContainer.UpdateContainer();
    }

    private void UpdateJournalFriends()
    {
        journalFriendsContainer.UpdateContainer();
    }

    private void UpdateHistoricalPhotos()
    {
        historicalPhotosContainer.UpdateContainer();
    }

    private Day GetCurrentDay()
    {
        var quests = MonoSingleton<QuestSystem>.Instance;
        var chapter = quests.GetCurrentChapter();

        return chapter.GetCurrentDay();
    }

    private bool PreviosQuestCompleted(int needQuests)
    {
        // The first call, or the first call after the stored count became 0, only records the
        // value and reports no change.
        if (_prevQuestsDifference == 0)
        {
            _prevQuestsDifference = needQuests;
            return false;
        }
        if (_prevQuestsDifference == needQuests) {
            return false;
        }
        _prevQuestsDifference = needQuests;
        return true;
    }

    public void BlockInput()
    {
        // This raises the blocker without a quest id. UnlockInputByQuest then hides it only once
        // no quest ids remain, and UnlockInput always hides it.
        InputBlocker.SetActive(true);
        UpdateFUEElements();
    }

    public void UnlockInput()
    {
        _questBlockers.Clear();
        InputBlocker.SetActive(false);
        UpdateFUEElements();
    }

    public void BlockInputByQuest(QuestGroup questGroup)
    {
        if (!_questBlockers.Contains(questGroup.GroupId))
        {
            _questBlockers.Add(questGroup.GroupId);
        }

        InputBlocker.SetActive(true);
        UpdateFUEElements();
    }

    public void UnlockInputByQuest(QuestGroup questGroup)
    {
        _questBlockers.Remove(questGroup.GroupId);
        // The blocker stays up while any other quest group still holds it.
        if (_questBlockers.Count == 0)
        {
            InputBlocker.SetActive(false);
            UpdateFUEElements();
        }
    }

    private void OnQuestsTabValueChanged(bool value)
    {
        if (GameController.HasInstance && GameController.Instance.GameStarted)
        {
            UpdateFUEElements();
        }
    }
}
