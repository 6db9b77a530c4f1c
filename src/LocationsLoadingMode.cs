/*
 * Loading mode for locations: progress comes from GameController's locations loader, and the
 * looping text uses its own start and end keys.
 */
using TMPro;
using UI.Windows.LoadingScreen;

public class LocationsLoadingMode : BaseLoadingMode
{
    public override string GetLoadingEndAnimationText()
    {
        return Language.Get("LoadingScreen.LocationsLoading");
    }

    public override string GetLoadingStartAnimationText()
    {
        return Language.Get("LoadingScreen.LocationsLoading...");
    }

    public override float GetProgressValue()
    {
        return GameController.Instance.Locations.GetLoadingProgressValue();
    }
}
