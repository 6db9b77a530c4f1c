/*
 * Default loading mode: shows the generic loading texts and always reports progress 1.0, so the
 * bar stays full.
 */
using TMPro;
using UI.Windows.LoadingScreen;

public class DefaultLoadingMode : BaseLoadingMode
{
    public override string GetLoadingEndAnimationText()
    {
        return Language.Get("LoadingScreen.Loading");
    }

    public override string GetLoadingStartAnimationText()
    {
        return Language.Get("LoadingScreen.Loading...");
    }

    public override float GetProgressValue()
    {
        return 1.0f;
    }
}
