/*
 * Per-challenge asset data: bundle name, icon path, description key, level list.
 */
using UnityEngine;

public class DailyChallengeSO : ScriptableObject
{
    public string bundlesName;
    public string iconPath;
    public string descriptionTextKey;
    public string[] levels;
}
