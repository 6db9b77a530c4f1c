/*
 * One goal slot of the match-3 progress panel: the goal id it shows, how many are collected out of
 * how many are needed (or just a count), a done mark once the goal is reached, and its position
 * for pieces that fly to it.
 */
using TMPro;
using UnityEngine;

public class UICollectTaskInfo : MonoBehaviour
{
    public TMP_Text countText;
    public GameObject doneMark;

    [System.NonSerialized]
    public int chipId;
    [System.NonSerialized]
    public int count;
    [System.NonSerialized]
    public int need = -1;

    /// <summary>Shows what is still needed: need - count, or the done mark once reached.</summary>
    public void SetData(int count, int need)
    {
        this.count = count;
        this.need = need;
        int left = Mathf.Max(0, need - count);
        countText.text = left.ToString();
        doneMark.SetActive(left == 0);
    }

    /// <summary>A goal without a target number: shows the count.</summary>
    public void SetData(int count)
    {
        this.count = count;
        need = -1;
        countText.text = count.ToString();
        doneMark.SetActive(false);
    }

    public Vector3 GetPos()
    {
        return transform.position;
    }
}
