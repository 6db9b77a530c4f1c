/*
 * Slides an element between two anchored positions: ShowElement moves TargetElement to
 * fromPosition (where it is seen), HideElement moves it to toPosition (off screen). isElementShown
 * tells which end it is at; a show while shown or a hide while hidden does nothing.
 */
using DG.Tweening;
using UnityEngine;

public class UITweenMoveAnimation : UIElementBaseAnimation
{
    public RectTransform TargetElement;
    public Vector2 fromPosition;
    public Vector2 toPosition;
    public bool isElementShown = true;
    public float duration = 0.3f;
    public Ease ease = Ease.InOutSine;

    private Tween _tween;

    public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        if (isElementShown)
        {
            return;
        }
        isElementShown = true;
        Move(fromPosition);
    }

    public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        if (!isElementShown)
        {
            return;
        }
        isElementShown = false;
        Move(toPosition);
    }

    public override bool IsAnimationPlaying()
    {
        return _tween != null && _tween.IsActive() && _tween.IsPlaying();
    }

    private void Move(Vector2 position)
    {
        if (_tween != null)
        {
            _tween.Kill();
        }
        RectTransform target = TargetElement != null ? TargetElement : transform as RectTransform;
        if (target == null)
        {
            return;
        }
        _tween = target.DOAnchorPos(position, duration).SetEase(ease).SetTarget(this);
    }
}
