/*
 * Loading mode for resource bundles: progress comes from SceneLoader's bundle loading value, and
 * the looping text uses its own start and end keys.
 */
using TMPro;
using UI.Windows.LoadingScreen;

public class ResourcesLoadingMode : BaseLoadingMode
{
    public override string GetLoadingEndAnimationText()
    {
        return Language.Get("LoadingScreen.ResourcesLoading");
    }

    public override string GetLoadingStartAnimationText()
    {
        return Language.Get("LoadingScreen.ResourcesLoading...");
    }

    public override float GetProgressValue()
    {
        return SceneLoader.Instance.GetBundlesLoadingProgressValue();
    }
}
