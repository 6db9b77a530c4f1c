/*
 * One mode of the scene loading screen: the two texts its looping loading animation runs between
 * and the progress its bar shows (0..1).
 */
namespace UI.Windows.LoadingScreen
{
    public abstract class BaseLoadingMode
    {
        public abstract string GetLoadingStartAnimationText();

        public abstract string GetLoadingEndAnimationText();

        public abstract float GetProgressValue();
    }
}
