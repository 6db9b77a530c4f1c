/*
 * The garden's window before a match-3 level ("TasksForLevel"): the level number, its goals, and
 * the boosters to take into it (a booster with none left opens the buy popup; otherwise a click
 * selects or deselects it). Play starts the level through SceneLoader; closing brings the garden
 * HUD back.
 */
using Match3Engine;
using TMPro;
using UnityEngine.UI;

public class UIMatch3TaskWindow : UITaskPanelWindow
{
    public TMP_Text levelText;
    public Button playButton;
    public Button closeButton;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        playButton.onClick.AddListener(OnPlayButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        int level = GameController.Instance.GetMatch3Level();
        levelText.text = level.ToString();
        SetData(LevelLoadController.GetLevelTasks(level));

        // A booster unlocked by the last level shows its tutorial over this window once.
        foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType)))
        {
            string fueKey = GameController.Instance.FUE.GetUnlockBoosterFUEKey(type);
            if (GameController.Instance.FUE.IsFUEScheduled(fueKey))
            {
                GameController.Instance.FUE.ClearScheduledFUE(fueKey);
                UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE").LoadFUE(fueKey);
                break;
            }
        }
    }

    public void OnPlayButtonClick()
    {
        CloseWindow();
        SceneLoader.Instance.TryStartMatch3();
    }

    public void OnCloseButtonClick()
    {
        foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType)))
        {
            GameController.Instance.DeselectBooster(type);
        }
        CloseWindow();
        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (gameWindow != null)
        {
            gameWindow.ShowDefaultPanel();
        }
    }

    public override void TryCloseWindowByEscapeButton()
    {
        OnCloseButtonClick();
    }

    public void OnBoosterButtonClick(BoosterType boosterType)
    {
        GameController game = GameController.Instance;
        if (game.IsBoosterLocked(boosterType))
        {
            return;
        }
        if (game.GetBoosterCount(boosterType) <= 0)
        {
            UIBuyBoosterWindow win = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
            win.SetData(boosterType, ResourceManager.GetGameSettings().GetBoosterPrice(boosterType));
            win.OpenPopup(par =>
            {
                if (par.CallbackType == PopupCallbackType.Accepted && game.TryBuy3Boosters(boosterType))
                {
                    game.SelectBooster(boosterType);
                }
            });
            return;
        }
        if (game.IsBoosterSelected(boosterType))
        {
            game.DeselectBooster(boosterType);
        }
        else
        {
            game.SelectBooster(boosterType);
        }
    }
}
