/*
 * Where a daily challenge stands for this player. Saved as its number in the daily-challenge
 * history, so the values must not change.
 */
public enum DailyChallengeState
{
    NotStarted = 0,
    InProgress = 1,
    Completed = 2,
    Failed = 3
}
