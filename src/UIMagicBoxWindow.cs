/*
 * Reward box window with wardrobe and pet tabs. Both containers are initialized once in
 * CreateWindow and refreshed on every open. While the window is open, input is unlocked and game
 * characters are disabled; closing re-enables the characters and shows the HUD of the GameUI
 * window if one exists. The tab methods switch tabs through toggle groups, and BlockInput and
 * UnlockInput turn a blocking object on and off.
 */
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

public class UIMagicBoxWindow : UIBaseWindow
{
    /// <summary>
    /// Resolves the current quest day through QuestSystem's current chapter.
    /// </summary>
    private Assets.Scripts.Quests.Day GetCurrentDay()
    {
        var questSystem = QuestSystem.Instance;
        var chapter = questSystem.GetCurrentChapter();
        return chapter.GetCurrentDay();
    }
    public UIWardrobeContainer wardrobeContainer;
    public UIPetsContainer petsContainer;

    [SerializeField] public Toggle _wardropeSkin;
    [SerializeField] public Toggle _gardenTab;
    [SerializeField] private Toggle _petsTab;

    public Transform giftLights;
    public GameObject InputBlocker;
    public CharacterSkin SelectedSkin;

    protected override void CreateWindow()
    {
        base.CreateWindow();

        wardrobeContainer.Init();
        petsContainer.Init();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        // Opening always clears the blocker, so a blocker left on by BlockInput does not carry
        // into the next opening.
        UnlockInput();

        UpdateCharacterSkins();
        UpdatePets();

        GameController.Instance.DisableCharacters();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        if (UIMainController.Instance.HasWindow("GameUI"))
        {
            var gameUIWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (gameUIWindow != null)
            {
                gameUIWindow.ShowHUD();
            }
        }
        
        GameController.Instance.EnableCharacters();
    }

    public void OpenJournalWardrobeTab(bool open)
    {
        if (_wardropeSkin != null)
        {
            // All toggles in the group go off first, then this one is set, so passing false leaves
            // no tab selected. The toggle must belong to a group, or the call throws.
            _wardropeSkin.group.SetAllTogglesOff();
            _wardropeSkin.isOn = open;
        }
    }

    public void OpenSuperGardenTab(bool open)
    {
        if (_gardenTab != null)
        {
            _gardenTab.group.SetAllTogglesOff();
            _gardenTab.isOn = open;
        }
    }

    public void OpenPetsTab(bool open)
    {
        if (_petsTab != null)
        {
            _petsTab.group.SetAllTogglesOff();
            _petsTab.isOn = open;
        }
    }

    private void UpdateCharacterSkins()
    {
        wardrobeContainer.UpdateContainer();
    }

    private void UpdatePets()
    {
        petsContainer.UpdateContainer();
    }

    public void BlockInput()
    {
        InputBlocker.SetActive(true);
    }

    public void UnlockInput()
    {
        InputBlocker.SetActive(false);
    }
}
