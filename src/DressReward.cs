/*
 * Grants a character outfit by marking its skin unlocked in the magic box straight away. When
 * granted outside the garden scene, opening the magic box on the wardrobe tab is queued for the
 * next garden load; in the garden no window opens. The reward counts as receivable only for a
 * known skin that is still locked.
 */
using UnityEngine.SceneManagement;

public class DressReward : BaseReward
{
    #region Properties
    public string DressId { get; private set; }
    #endregion

    #region Public methods
    public DressReward(string dressId)
    {
        DressId = dressId;
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    public override void ReceiveReward()
    {
        var skin = MonoSingleton<GameController>.Instance.MagicBox.GetCharacterSkinByName(DressId);
        // An unknown id unlocks nothing, but outside the garden the window is still queued.
        if (skin != null)
        {
            skin.Unlocked = true;
        }

        if (SceneManager.GetActiveScene().name != "GardenScene")
        {
            MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(OpenMagicBox);
        }
    }

    public override bool IsReceivableFromDCh()
    {
        var skin = MonoSingleton<GameController>.Instance.MagicBox.GetCharacterSkinByName(DressId);
        if (skin == null)
        {
            return false;
        }
        return !skin.Unlocked;
    }
    #endregion
    
    #region Private methods
    private void OpenMagicBox()
    {
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ForceOpenMagicBox();
        UIMagicBoxWindow magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        if(magicBoxWindow != null)
        {
            magicBoxWindow.OpenJournalWardrobeTab(true);
        }
    }
    #endregion
}
