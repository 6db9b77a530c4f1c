/*
 * Keeps the saved per-challenge record, keyed by challenge id, of level index, state, end time and
 * whether a match-3 level was started. Both add paths go through one upsert, so a repeated id
 * overwrites the existing item in place rather than adding a second one. Lookups return null for
 * unknown ids, and removing an unknown id does nothing.
 */
using System.Collections.Generic;

public class DailyChallengeHistory
{
    private Dictionary<string, DailyChallengeHistoryItem> _items = new Dictionary<string, DailyChallengeHistoryItem>();

    public DailyChallengeHistory() { }

    public void UpdateDailyChallengeHistoryItem(string id, int m3Index, DailyChallengeState state, int endTime, bool m3Started)
    {
        DailyChallengeHistoryItem item;

        if (_items.TryGetValue(id, out item))
        {
            item.Update(m3Index, state, endTime, m3Started);
        }
        else
        {
            _items.Add(id, new DailyChallengeHistoryItem(id, m3Index, state, endTime, m3Started));
        }
    }

    /// <summary>
    /// Casts the raw state code straight to DailyChallengeState. When m3Started is omitted it
    /// stores false, even over an item that had it set.
    /// </summary>
    public void AddDailyChallengehistoryItem(string id, int m3Index, int stateCode, int endTime, bool m3Started = false)
    {
        UpdateDailyChallengeHistoryItem(id, m3Index, (DailyChallengeState)stateCode, endTime, m3Started);
    }

    /// <summary>
    /// Returns the dictionary's live value collection, so adding or removing items while a caller
    /// enumerates it invalidates that enumeration.
    /// </summary>
    public IEnumerable<DailyChallengeHistoryItem> GetItems()
    {
        return _items.Values;
    }

    public DailyChallengeHistoryItem GetItemById(string id)
    {
        if (_items.ContainsKey(id))
        {
            return _items[id];
        }

        return null;
    }

    public void RemoveById(string id)
    {
        _items.Remove(id);
    }

    public class DailyChallengeHistoryItem
    {
        public DailyChallengeHistoryItem(string id, int m3Index, DailyChallengeState state, int endTime, bool m3LevelStarted = false)
        {
            Id = id;
            M3Index = m3Index;
            CurrentState = state;
            EndTime = endTime;
            Match3LevelStarted = m3LevelStarted;
        }

        public string Id { get; private set; }
        public int M3Index { get; set; }
        public DailyChallengeState CurrentState { get; set; }
        public int CurrentStateCode
        {
            get { return (int)CurrentState; }
        }
        public int EndTime { get; set; }
        public bool Match3LevelStarted { get; set; }

        public void Update(int m3I, DailyChallengeState state, int endTime, bool m3LevelStarted = false)
        {
            M3Index = m3I;
            CurrentState = state;
            EndTime = endTime;
            Match3LevelStarted = m3LevelStarted;
        }
    }
}
