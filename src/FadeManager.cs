/*
 * Full-screen fade kept across scenes. Fade(true, d) darkens the screen over d seconds and blocks
 * input; Fade(false, d) clears it. A screen left dark is cleared again once the next scene has
 * loaded, with the duration of the last fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeManager : MonoSingleton<FadeManager>
{
    public CanvasGroup fadeGroup;

    private bool _isFadedIn;
    private float _lastDuration;
    private Tween _tween;

    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
        if (fadeGroup == null)
        {
            fadeGroup = gameObject.AddComponent<CanvasGroup>();
        }
        // The screen starts clear.
        fadeGroup.alpha = 0f;
        fadeGroup.blocksRaycasts = false;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected override void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.OnDestroy();
    }

    public void Fade(bool fadeIn, float duration)
    {
        _isFadedIn = fadeIn;
        _lastDuration = duration;
        if (_tween != null)
        {
            _tween.Kill();
        }
        fadeGroup.blocksRaycasts = fadeIn;
        _tween = fadeGroup.DOFade(fadeIn ? 1f : 0f, duration).SetTarget(this);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (_isFadedIn)
        {
            Fade(false, _lastDuration);
        }
    }
}
