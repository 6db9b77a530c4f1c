/*
 * A progress bar with a "done/total" label. SetData fills the bar to completed/total; animated,
 * it starts from previousCompleted/total and grows to the new value.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
    public Image fillImage;
    public TMP_Text progressText;
    public float animationDuration = 0.5f;

    public void SetData(int total, int completed, float previousCompleted, bool animate)
    {
        float target = total > 0 ? Mathf.Clamp01((float)completed / total) : 0f;
        progressText.text = string.Format("{0}/{1}", Mathf.Min(completed, total), total);
        fillImage.DOKill();
        if (animate && total > 0)
        {
            fillImage.fillAmount = Mathf.Clamp01(previousCompleted / total);
            DOTween.To(() => fillImage.fillAmount, x => fillImage.fillAmount = x, target, animationDuration).SetTarget(fillImage);
        }
        else
        {
            fillImage.fillAmount = target;
        }
    }
}
