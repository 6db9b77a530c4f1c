/*
 * The match-3 progress panel: level number (or place in a run of levels), moves left or time left
 * (the time mode shows the timer instead of the moves), and a goal slot per goal, made from a slot
 * prefab under a container and found again by goal id.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UILevelProgressPanel : MonoBehaviour
{
    public TMP_Text LevelNumLabel;
    public TMP_Text MovesCountLabel;
    public TMP_Text TimeLeftLabel;
    public Transform SlotsContainer;
    public UICollectTaskInfo SlotPrefab;

    private readonly Dictionary<int, UICollectTaskInfo> _slots = new Dictionary<int, UICollectTaskInfo>();

    public void SetLevelNum(int levelNum)
    {
        LevelNumLabel.text = levelNum.ToString();
    }

    public void SetSeqLevelNum(int levelNum, int levelCount)
    {
        LevelNumLabel.text = levelNum + "/" + levelCount;
    }

    public void SetMovesCount(int count)
    {
        MovesCountLabel.text = count.ToString();
    }

    /// <summary>Shows whole seconds as m:ss, rounded up: 65.2 shows 1:06.</summary>
    public void SetTimeLeft(float time)
    {
        int seconds = Mathf.CeilToInt(Mathf.Max(0f, time));
        TimeLeftLabel.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    public void SetTimeLimitMode(bool enabled)
    {
        MovesCountLabel.gameObject.SetActive(!enabled);
        TimeLeftLabel.gameObject.SetActive(enabled);
    }

    public UICollectTaskInfo AddSlot(int chipId)
    {
        UICollectTaskInfo slot = GetSlot(chipId);
        if (slot != null)
        {
            return slot;
        }
        slot = Instantiate(SlotPrefab, SlotsContainer, false);
        slot.name = "Goal_" + chipId;
        slot.chipId = chipId;
        slot.gameObject.SetActive(true);
        _slots[chipId] = slot;
        return slot;
    }

    public UICollectTaskInfo GetSlot(int id)
    {
        UICollectTaskInfo slot;
        return _slots.TryGetValue(id, out slot) && slot != null ? slot : null;
    }

    public void ClearSlots()
    {
        foreach (UICollectTaskInfo slot in _slots.Values)
        {
            if (slot != null)
            {
                Destroy(slot.gameObject);
            }
        }
        _slots.Clear();
    }
}
