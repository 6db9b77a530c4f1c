/*
 * Loading screen whose status text and progress bar come from a swappable BaseLoadingMode.
 * OpenWindow picks a skin, starts a looping text tween and starts an updater that copies the
 * mode's progress into the slider. CloseWindow kills the tween, hides the hint and stops the
 * updater. ChangeLoadingMode swaps the mode and restarts both while the screen is shown.
 * The back key does not close it, so a load under way goes on.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI.Windows.LoadingScreen;

public class UISceneLoadingScreen : UIBaseWindow
{
    public enum LoadingMode
    {
        Default,
        Resources,
        Locations
    }

    public float startDelay;
    public TMP_Text loadingTextElement;
    public Slider progressBar;
    public UIUpdater progressBarUpdater;
    public TMP_Text hintTextElement;
    public string[] hintTextKeys;
    public List<SkinObject> SkinObjects;

    /// <summary>
    /// One instance per mode, so ChangeLoadingMode can compare by reference to see whether the mode
    /// really changed.
    /// </summary>
    private readonly Dictionary<LoadingMode, BaseLoadingMode> _loadingModes = new Dictionary
        <LoadingMode, BaseLoadingMode>
        {
            {LoadingMode.Default, new DefaultLoadingMode()},
            {LoadingMode.Resources, new ResourcesLoadingMode()},
            {LoadingMode.Locations, new LocationsLoadingMode()}
        };

    private Tween _loadingTextTween;
    private BaseLoadingMode _currentLoadingMode;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        PreventWindowEscape(true);

        _currentLoadingMode = _loadingModes[LoadingMode.Default];
    }

    private void SetLoadingSkin()
    {
        string skinName = ResourceManager.GetGameSettings().GetCurrentTematicSkinName();
        // An empty name enables every entry named default and leaves the others as they are. A
        // non-empty name enables only the matching entry and disables the rest. The enabled
        // entry's UITweenWindowAnimation becomes windowAnimation; if nothing matches,
        // windowAnimation keeps its old value.
        if (skinName.Equals(string.Empty))
        {
            foreach (var skin in SkinObjects)
            {
                if (skin.name.Equals("default"))
                {
                    skin.gObj.SetActive(true);
                    windowAnimation = skin.gObj.GetComponent<UITweenWindowAnimation>();
                }
            }
        }
        else
        {
            foreach (var skin in SkinObjects)
            {
                if (skin.name.Equals(skinName))
                {
                    skin.gObj.SetActive(true);
                    windowAnimation = skin.gObj.GetComponent<UITweenWindowAnimation>();
                }
                else
                {
                    skin.gObj.SetActive(false);
                }
            }
        }
    }

    public override void OpenWindow()
    {
        // The skin is chosen only on first showing and before base.OpenWindow, so the open
        // animation comes from the chosen skin and a screen already on view does not switch skin.
        if (!IsWindowVisible())
        {
            SetLoadingSkin();
        }

        base.OpenWindow();

        AnimateLoadingText();

        progressBarUpdater.StartUpdater(UpdateProgressBar);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        KillLoadingTween();

        HideRandomHintText();

        progressBarUpdater.StopUpdater();
    }

    public void ChangeLoadingMode(LoadingMode loadingMode)
    {
        var newLoadingMode = _loadingModes[loadingMode];

        if (_currentLoadingMode != newLoadingMode)
        {
            _currentLoadingMode = newLoadingMode;
            if (IsWindowVisible())
            {
                AnimateLoadingText();
                progressBarUpdater.StartUpdater(UpdateProgressBar);
            }
        }
    }

    public void ShowRandomHintText()
    {
        hintTextElement.gameObject.SetActive(true);
        // Random.Range with ints excludes the upper bound, so the index stays in range.
        // hintTextKeys needs at least one entry, because an empty array gives index 0 and the
        // lookup throws.
        var textKey = hintTextKeys[Random.Range(0, hintTextKeys.Length)];
        hintTextElement.text = Language.Get(textKey);
    }

    public void HideRandomHintText()
    {
        hintTextElement.gameObject.SetActive(false);
    }

    private void AnimateLoadingText()
    {
        KillLoadingTween();

        var loadingStartText = _currentLoadingMode.GetLoadingStartAnimationText();
        var loadingEndText = _currentLoadingMode.GetLoadingEndAnimationText();

        loadingTextElement.text = loadingStartText;

        // The start text is set first, then DOText tweens toward the end text over 0.75 seconds
        // and loops forever (-1) until KillLoadingTween runs. The cast throws if the element is
        // not a TextMeshProUGUI.
        _loadingTextTween = ((TextMeshProUGUI)loadingTextElement).DOText(loadingEndText, 0.75f).SetLoops(-1);
    }

    private void KillLoadingTween()
    {
        if (_loadingTextTween != null)
        {
            _loadingTextTween.Kill(false);
            _loadingTextTween = null;
        }
    }

    private void UpdateProgressBar()
    {
        progressBar.value = _currentLoadingMode.GetProgressValue();
    }
}
