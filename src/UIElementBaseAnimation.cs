/*
 * Base of the show and hide animations of interface elements. On its own it shows and hides the
 * element at once by switching its object on and off; the tweens override it.
 */
using UnityEngine;

public class UIElementBaseAnimation : MonoBehaviour
{
    public virtual void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        gameObject.SetActive(true);
    }

    public virtual void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        gameObject.SetActive(false);
    }

    public virtual bool IsAnimationPlaying()
    {
        return false;
    }
}
