/*
 * Holds per-platform ad provider app keys as serialized asset fields; the property returns the
 * Android key field.
 */
using UnityEngine;

public class AdsSettings : ScriptableObject
{
    [SerializeField]
    private string _superSonicAndroidAppKey;
    [SerializeField]
    private string _superSonicIOSAppKey;
    
    public string SuperSonicAppKey { get { return _superSonicAndroidAppKey; } }
}
