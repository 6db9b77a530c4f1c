/*
 * A popup that shows the art of a newly unlocked booster, loaded by the booster type's name, and
 * closes as accepted when the player continues.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UIBoosterUnlockedWindow : UIPopupWindow
{
    //
    // Public
    //
    public RectTransform BoosterContainer;

    //
    // Public
    //
    public UIPopupWindow SetData(BoosterType boosterType) 
    {
        // The icon of an earlier booster is removed first, so the popup shows only this one.
        foreach (Transform old in BoosterContainer)
            Destroy(old.gameObject);
        RectTransform booster = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + boosterType.ToString()));
        booster.SetParent(BoosterContainer, false);

        return this;
    }

    //
    // Callbacks
    //
    public void OnContinueButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Accepted });
    }
}
