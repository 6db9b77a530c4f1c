/*
 * One quest row of the journal: its title, star cost and, while it is building, the time left.
 * The complete button starts the quest (spending its stars); on success the journal's list is
 * refreshed, and when the stars are not enough nothing changes.
 */
using Assets.Scripts.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestElement : MonoBehaviour
{
    public TMP_Text titleText;
    public TMP_Text keysText;
    public TMP_Text timerText;
    public Button completeButton;

    public Quest Quest { get; private set; }
    public UIQuestsContainer Container { get; set; }

    public void SetQuest(Quest quest)
    {
        Quest = quest;
        UpdateTexts();
    }

    public void UpdateTexts()
    {
        if (Quest == null)
        {
            return;
        }
        titleText.text = Language.Get("Quest." + Quest.Name, "Quests");
        keysText.text = Quest.Keys.ToString();
        if (Quest.Status == Quest.State.Building)
        {
            System.TimeSpan left = System.TimeSpan.FromSeconds(Quest.GetRemainingTime());
            timerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
        else
        {
            timerText.text = string.Empty;
        }
        completeButton.interactable = Quest.Status == Quest.State.Available;
    }

    public void OnButtonCompleteClick()
    {
        if (Quest == null || !MonoSingleton<QuestSystem>.Instance.TryStartQuest(Quest))
        {
            return;
        }
        if (Container != null)
        {
            Container.Refresh();
        }
    }
}
