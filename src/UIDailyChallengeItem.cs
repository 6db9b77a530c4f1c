/*
 * Journal row for one daily challenge, showing its description, unlock progress, icon and, for
 * timed offers, a countdown. Setting Origin fills every field and hands UpdateTimerText to the
 * UIUpdater as its callback. The row destroys itself once the challenge reports it has expired.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyChallengeItem : UIObject<DailyChallenge>
{
    public Image iconImage;
    public TMPro.TMP_Text descriptionTextElement;
    public TMPro.TMP_Text progressTextElement;
    public TMPro.TMP_Text ButtonText;
    [SerializeField]
    private GameObject _timerElement;
    [SerializeField]
    private UIUpdater _timerUpdater;
    [SerializeField]
    private TMPro.TMP_Text _timerTextElement;

    protected override void OnOriginSet()
    {
        string descriptionString = string.Empty;

        if (Origin != null)
        {
            if (!string.IsNullOrEmpty(Origin.DescriptionKey))
            {
                // The description text gets the challenge's level count as its {0} argument.
                descriptionString = string.Format(Language.Get(Origin.DescriptionKey, "Journal"), Origin.Match3LevelListLength());
            }
        }

        descriptionTextElement.text = descriptionString;
        if (Origin == null)
            return;
        // Progress reads as current unlock count over total level count, using the
        // "ProgressCounter" format string.
        progressTextElement.text = string.Format(Language.Get("ProgressCounter", "Journal"), Origin.GetCurrentMatch3UnlockCount(), Origin.Match3LevelListLength());

        ButtonText.text = Language.Get("Journal.QuestComplete", "Common");

        iconImage.sprite = AssetBundlesLoader.Instance.GetBundleAssetByName<Sprite>("commonresources", Origin.IconPath, true);

        UpdateTimerElemets();        
    }

    public void OnButtonClick()
    {
        UIChallengesProgressPopup progressPopup = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
        progressPopup.DailyChallenge = Origin;
        progressPopup.OpenWindow();
    }

    /// <summary>
    /// Rows without a timer object skip this entirely, so no countdown runs for them even on timed
    /// challenges.
    /// </summary>
    private void UpdateTimerElemets()
    {
        if(_timerElement != null)
        {
            if(Origin.IsTimedChallenge())
            {
                _timerUpdater.StartUpdater(UpdateTimerText);
                _timerElement.SetActive(true);
            }
            else
            {
                _timerUpdater.StopUpdater();
                _timerElement.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Example: 90061 seconds is 1 day, 1 hour, 1 minute and 1 second. Floored TotalHours is 25, so
    /// the text reads "25:01:01" rather than wrapping at 24 hours. Values below zero leave the
    /// previous text in place.
    /// </summary>
    private void UpdateTimerText()
    {
        if(Origin.Expired == true)
        {
            Origin.ChallengeTimeIsUp();
            Destroy(this.gameObject);
            return;
        }

        int seconds = Origin.GetSecondsLeft();

        if (seconds > -1)
        {
            System.TimeSpan t = new System.TimeSpan(0, 0, seconds);
            int hours = (int)System.Math.Floor(t.TotalHours);
            _timerTextElement.text = string.Format("{0:00}:{1:00}:{2:00}", hours, t.Minutes, t.Seconds);
        }
    }
}
