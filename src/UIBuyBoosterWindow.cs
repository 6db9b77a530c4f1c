/*
 * A purchase popup for a booster. SetData shows the booster art and its coin price, and the buy
 * and close buttons close the popup as accepted or denied, which the opener's callback reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UIBuyBoosterWindow : UIPopupWindow
{
       
    //
    // Public
    //
    public RectTransform BoosterContainer;
    public TMP_Text CoinsCount;

    //
    // Private & hidden
    //
    BoosterType _currBooster;

    //
    // Public
    //
    public UIPopupWindow SetData(BoosterType boosterType, int coins)
    {
        _currBooster = boosterType;
        // Destroys the old icons first, so a reused window shows only the current booster.
        foreach (Transform child in BoosterContainer)
        {
            Destroy(child.gameObject);
        }
        RectTransform booster = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + boosterType.ToString()));
        booster.SetParent(BoosterContainer, false);
        CoinsCount.text = coins.ToString();

        return this;
    }

    //
    // Callbacks
    //
    public void ButtonBuyAction()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Accepted });
    }

    public void ButtonCloseAction()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Denied });
    }
}
