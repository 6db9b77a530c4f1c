/*
 * Show and hide animation of a whole window: fades its CanvasGroup in (ShowElement) or out
 * (HideElement) over duration; Instant jumps to the end at once. The object itself stays active;
 * the window hides it once the fade out has ended.
 */
using DG.Tweening;
using UnityEngine;

public class UITweenWindowAnimation : UIElementBaseAnimation
{
    public CanvasGroup canvasGroup;
    public float duration = 0.3f;

    private Tween _tween;

    public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        gameObject.SetActive(true);
        Fade(1f, mode);
    }

    public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        Fade(0f, mode);
    }

    public override bool IsAnimationPlaying()
    {
        return _tween != null && _tween.IsActive() && _tween.IsPlaying();
    }

    private void Fade(float alpha, UIAnimationMode mode)
    {
        if (_tween != null)
        {
            _tween.Kill();
            _tween = null;
        }
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }
        if (mode == UIAnimationMode.Instant || duration <= 0f)
        {
            canvasGroup.alpha = alpha;
            return;
        }
        _tween = canvasGroup.DOFade(alpha, duration).SetTarget(this);
    }
}
