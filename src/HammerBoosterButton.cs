/*
 * Runs the hammer booster button. A click opens the buy popup when no hammers are owned; otherwise
 * it toggles hammer selection, which locks swaps and the pause button while selected. Purchases go
 * through GameController. A failed buy opens the bank popup, whose close callback tries the spend
 * again and grants 3 hammers. Refresh redraws the count or the plus icon, loops the highlight, and
 * blurs or unblurs the board to match the selection.
 */
using DG.Tweening;
using Match3Engine;
using UnityEngine;
using UnityEngine.UI;

public class HammerBoosterButton : MonoBehaviour
{
    public Image highlight;
    public GameObject plusIcon;
    public GameObject counterIcon;
    /// <summary>
    /// Cached in Start. Refresh writes to it whenever the count is positive, so in that case
    /// Refresh must not run before Start.
    /// </summary>
    TMPro.TMP_Text counterText;

    Sequence _highlightSq;
    /// <summary>
    /// Set by Disable through HUDController.HiddenLockBoosterButton; while true, every click is
    /// ignored.
    /// </summary>
    bool _locked = false;

    void Start()
    {
        counterText = counterIcon.GetComponentInChildren<TMPro.TMP_Text>();
        Refresh();
    }

    public void Disable()
    {
        _locked = true;
    }

    public void Enable()
    {
        _locked = false;
    }

    public void OnButtonClickAction()
    {
        if(_locked) return;
        
        if (MonoSingleton<GameController>.HasInstance)
        {
            if (MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Hammer) <= 0)
            {
                UIBuyBoosterWindow win = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
                win.SetData(BoosterType.Hammer, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Hammer));
                // On accept, buys three hammers, and if that fails, opens the bank popup. Refresh
                // runs whether the popup was accepted or denied.
                win.OpenPopup((par) => 
                {
                    if(par.CallbackType == PopupCallbackType.Accepted) 
                    {
                        if(!MonoSingleton<GameController>.Instance.TryBuy3Boosters(BoosterType.Hammer, true)) ShowBankPopup();
                    }
                    Refresh();
                });                
            }
            else
            {
                // Selecting locks board swaps and the pause button, and deselecting releases both,
                // so these calls must stay paired.
                if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Hammer))
                {
                    MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);
                    ControlAssistant.UnlockSwap();

                    HUDController.EnablePauseButton();
                }
                else
                {
                    MonoSingleton<GameController>.Instance.SelectBooster(BoosterType.Hammer);
                    ControlAssistant.LockSwap();

                    HUDController.DisablePauseButton();
                }   
                
                Refresh();
            }
        }
    }

    void ShowBankPopup() 
    {
        UIBankPopup win = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
        // The callback ignores how the bank popup closed. It tries again to spend the hammer price
        // and adds 3 hammers only if the coins now cover it.
        win.OpenPopup((x) => {
            if(MonoSingleton<GameController>.Instance && MonoSingleton<GameController>.Instance.TrySpendCoins(ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Hammer))) 
            {
                MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Hammer, 3);
                Refresh();
            }
        });
    }

    public void Refresh() {
        if (MonoSingleton<GameController>.HasInstance)
        {
            int count = MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Hammer);
            if(count > 0)
            {
                counterText.text = count.ToString();
                counterIcon.SetActive(true);
                plusIcon.SetActive(false);
            }
            else
            {
                counterIcon.SetActive(false);
                plusIcon.SetActive(true);
            }  

            if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Hammer))
            {
                // Kills the old loop before building a new one, so only one highlight tween runs.
                // Each cycle is a 0.1 s pause, a 0.8 s fade out and a 0.8 s fade in, 1.7 s in all,
                // repeated forever.
                if(_highlightSq != null)
                {
                    _highlightSq.Kill(false);
                }
                highlight.gameObject.SetActive(true);
                highlight.color = Color.white;
                _highlightSq = DOTween.Sequence();
                _highlightSq.Append(highlight.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.8f).SetEase(Ease.InOutSine));
                _highlightSq.Append(highlight.DOColor(Color.white, 0.8f).SetEase(Ease.InOutSine));
                _highlightSq.PrependInterval(0.1f);
                _highlightSq.SetLoops(-1);

                MonoSingleton<HUDController>.Instance.BlurSlots();
            }
            else
            {
                if(_highlightSq != null)
                {
                    _highlightSq.Kill(false);
                }
                highlight.gameObject.SetActive(false);

                MonoSingleton<HUDController>.Instance.UnblurSlots();
            }
        }
        else
        {
            // Without a GameController, the counter shows whatever text it last held.
            counterIcon.SetActive(true);
            plusIcon.SetActive(false);
            highlight.gameObject.SetActive(false);

            MonoSingleton<HUDController>.Instance.UnblurSlots();
        }
    }
}
