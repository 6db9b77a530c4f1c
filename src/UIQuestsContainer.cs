/*
 * The journal's quest list: one row (a copy of questTemplate) per quest of the current day and of
 * the event packs that is available or building. Completed quests' rows are removed, new
 * available quests' rows are added (growing in when animated). The daily challenges on offer get
 * their own list: one row each, a copy of challengeTemplate made beside it, anew at each refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Quests;
using DG.Tweening;
using UnityEngine;

public class UIQuestsContainer : MonoBehaviour
{
    public UIQuestElement questTemplate;
    public Transform questsRoot;
    public UIDailyChallengeItem challengeTemplate;

    private readonly List<UIQuestElement> _elements = new List<UIQuestElement>();
    private readonly List<UIDailyChallengeItem> _challenges = new List<UIDailyChallengeItem>();

    public void Init()
    {
        questTemplate.gameObject.SetActive(false);
        challengeTemplate.gameObject.SetActive(false);
    }

    public void RemoveAllQuests()
    {
        foreach (UIQuestElement element in _elements)
        {
            if (element != null)
            {
                Destroy(element.gameObject);
            }
        }
        _elements.Clear();
    }

    public void UpdateAllTexts()
    {
        foreach (UIQuestElement element in _elements)
        {
            element.UpdateTexts();
        }
    }

    public void RemoveCompletedQuests()
    {
        foreach (UIQuestElement element in _elements.Where(x => x.Quest == null || x.Quest.Status == Quest.State.Complete).ToList())
        {
            _elements.Remove(element);
            Destroy(element.gameObject);
        }
    }

    public void AddAvalailableQuests(bool animateNew)
    {
        foreach (Quest quest in GetShownQuests())
        {
            if (_elements.Any(x => x.Quest == quest))
            {
                continue;
            }
            UIQuestElement element = Instantiate(questTemplate, questsRoot != null ? questsRoot : transform, false);
            element.gameObject.SetActive(true);
            element.name = quest.Name;
            element.Container = this;
            element.SetQuest(quest);
            _elements.Add(element);
            if (animateNew)
            {
                element.transform.localScale = Vector3.zero;
                element.transform.DOScale(1f, 0.3f);
            }
        }
        AddAvailableChallenges();
    }

    public UIQuestElement GetFirstQuestElement()
    {
        return _elements.FirstOrDefault();
    }

    /// <summary>After a quest was started: rows follow the quests' new states.</summary>
    public void Refresh()
    {
        RemoveCompletedQuests();
        AddAvalailableQuests(true);
        UpdateAllTexts();
    }

    /// <summary>An expired challenge's row has removed itself; the others are replaced by rows of the challenges on offer now.</summary>
    private void AddAvailableChallenges()
    {
        foreach (UIDailyChallengeItem row in _challenges)
        {
            if (row != null)
            {
                Destroy(row.gameObject);
            }
        }
        _challenges.Clear();
        foreach (DailyChallenge challenge in GameController.Instance.DailyChallenges.GetAvailableDailyChallenges().Values)
        {
            UIDailyChallengeItem row = Instantiate(challengeTemplate, challengeTemplate.transform.parent, false);
            row.gameObject.SetActive(true);
            row.name = challenge.Id;
            row.Origin = challenge;
            _challenges.Add(row);
        }
    }

    private static IEnumerable<Quest> GetShownQuests()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        var quests = new List<Quest>();
        Chapter chapter = questSystem.GetCurrentChapter();
        Day day = chapter != null ? chapter.GetCurrentDay() : null;
        if (day != null)
        {
            quests.AddRange(day.Quests.Values);
        }
        foreach (EventPack pack in questSystem.EventPacks.Values)
        {
            quests.AddRange(pack.EventPackQuests.Values);
        }
        return quests.Where(x => x.Status == Quest.State.Available || x.Status == Quest.State.Building);
    }
}
