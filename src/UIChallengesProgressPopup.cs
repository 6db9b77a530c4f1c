/*
 * The progress window of one daily challenge ("ChallengeProgressPopup"), opened from its journal
 * row: description, won levels over all levels, and the time left. Play makes it the challenge
 * being played, marks its level started when a heart allows a level, and starts match-3 through
 * SceneLoader (which offers more lives when there are none) on the challenge's levels not yet won.
 */
using System.Linq;
using Match3Engine;
using TMPro;
using UnityEngine;

public class UIChallengesProgressPopup : UIPopupWindow
{
    [SerializeField]
    private TMP_Text _descriptionText;
    [SerializeField]
    private TMP_Text _progressText;
    [SerializeField]
    private TMP_Text _timerText;

    public DailyChallenge DailyChallenge { get; set; }

    public override void OpenWindow()
    {
        base.OpenWindow();

        _descriptionText.text = string.IsNullOrEmpty(DailyChallenge.DescriptionKey)
            ? string.Empty
            : string.Format(Language.Get(DailyChallenge.DescriptionKey, "Journal"), DailyChallenge.Match3LevelListLength());
        _progressText.text = string.Format(Language.Get("ProgressCounter", "Journal"), DailyChallenge.GetCurrentMatch3UnlockCount(), DailyChallenge.Match3LevelListLength());

        System.TimeSpan t = new System.TimeSpan(0, 0, Mathf.Max(0, DailyChallenge.GetSecondsLeft()));
        _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)System.Math.Floor(t.TotalHours), t.Minutes, t.Seconds);
    }

    public void OnPlayButtonClick()
    {
        if (!DailyChallenge.IsAvailable() || DailyChallenge.CurrentState == DailyChallengeState.Completed || DailyChallenge.CurrentState == DailyChallengeState.Failed)
        {
            Debug.LogWarning("Daily challenge " + DailyChallenge.Id + " cannot be played now");
            return;
        }

        CloseWindow();
        GameController.Instance.DailyChallenges.SetCurrentPlayingChallenge(DailyChallenge);
        if (GameController.Instance.GetHearts() > 0)
        {
            DailyChallenge.StartMatch3Level(true);
        }
        string[] levels = GameController.Instance.DailyChallenges.GetDailyChallengeSO(DailyChallenge.Id).levels;
        LevelLoadController.SetLevelSequence(LevelSequenceMod.DailyChallenge, levels.Skip(DailyChallenge.GetCurrentMatch3UnlockCount()).Select(int.Parse).ToArray(), levels.Length);
        MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
    }

    public void OnCloseButtonClick()
    {
        CloseWindow();
    }
}
