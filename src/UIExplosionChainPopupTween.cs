/*
 * Shows a short localized chain-explosion label at a given screen position and then destroys it;
 * HUDController sets pos and length before it calls ShowElement.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class UIExplosionChainPopupTween : UIElementBaseAnimation
{
    bool _animate = false;
    public Vector3 pos;
    public int length;

    public float[] scales;
    public TMP_ColorGradient[] colors;

    override public void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        _animate = true;
        TMP_Text t = GetComponentInChildren<TMP_Text>();
        t.text = Language.Get("BoomX" + length, "Match3");
        Color c = t.color;
        pos.z = 0.0f;
        int colorIdx = Random.Range(0, colors.Length);
        t.colorGradientPreset = colors[colorIdx];

        t.color = Color.clear;
        transform.position = pos;
        transform.localScale = Vector3.one * 0.5f;

        // Fades in while growing from 0.5 to scales[length] in 0.1 s, holds for 0.5 s, then
        // shrinks to 0.9 and fades out over 0.2 s. The object is destroyed once these 0.8 s end.
        Sequence sq = DOTween.Sequence();
        sq.Append(transform.DOScale(scales[length], 0.1f));
        sq.Join(t.DOColor(c, 0.1f));
        sq.AppendInterval(0.5f);
        sq.Append(transform.DOScale(0.9f, 0.2f));
        sq.Join(t.DOColor(Color.clear, 0.2f));

        Destroy(gameObject, sq.Duration(true));
    }

    override public void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        Destroy(gameObject);
    }

    override public bool IsAnimationPlaying()
    {
        return _animate;
    }
}
