/*
 * Holds build-wide settings in a ScriptableObject: debug mode, asset-bundle options, the major
 * bundle version, per-platform build numbers, server addresses and the target environment.
 */
using UnityEngine;
using ContextMenu = UnityEngine.ContextMenu;

public class GeneralSettings : ScriptableObject
{
    #region свойства
    /// <summary>
    /// Exposes the enum's numeric value, such as 30 for Production.
    /// </summary>
    public int MajorBundleVersionInt { get { return (int)majorBundleVersion; } }
    #endregion

    // Режим отладки
    public bool DebugMode;

    // Флаг использования бандлов в режиме редактора (true - бандлы отключены)
    public bool disableAssetBundlesInEditMode = true;

    // Как долго храним бандл перед тем как перекачать снова
    public int cacheExpirationDelay;

    public enum MajorBundleVersion
    {
        Test = 1,
        Dev = 28,
        Staging = 29,
        Production = 30,
    }
    public enum Environment
    {
        Development = 0,
        Staging = 2,
        Production = 3,
    }
    // Главная билдовая версия
    public MajorBundleVersion majorBundleVersion;

    public string androidVersionCode;
    public string iosBuildNumber;
    public string webglBuildNumber;

    public bool disableServerInEditMode;
    public string serverBaseUrl;
    public string mohicanAnalyticsUrl;
    public Environment environment;

    [ContextMenu("Update settings")]
    public void UpdateSettings()
    {
    }

    /// <summary>
    /// Always reads the Android code, whatever the platform. A null code gives 0, and non-numeric
    /// text throws a FormatException.
    /// </summary>
    public int GetBuildNumber()
    {
        return System.Convert.ToInt32(androidVersionCode);
    }
    
    public string GetBaseURL()
    {
        return serverBaseUrl;
    }
}
