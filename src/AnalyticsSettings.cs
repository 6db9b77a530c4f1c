/*
 * Asset that lists analytics settings per platform; GetPlatformSettings returns the first entry
 * whose id exactly equals the given one, or null.
 */
using System.Linq;
using UnityEngine;

public class AnalyticsSettings : ScriptableObject
{
    [SerializeField]
    private PlatformSettings[] _platformSettings;

    public PlatformSettings GetPlatformSettings(string platformId)
    {
        return _platformSettings.FirstOrDefault(x => platformId.Equals(x.platformId));
    }

    [System.Serializable]
    public class PlatformSettings
    {
        public string platformId;
        public int gameId;
    }
}
