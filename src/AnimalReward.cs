/*
 * Grants a pet. Outside the garden scene the unlock is queued to run when the garden loads; in the
 * garden it runs at once. Unlocking creates the pet's character and opens the magic box on its
 * pets tab. The reward counts as receivable only while no character with this id exists.
 */
using UnityEngine.SceneManagement;

public class AnimalReward : BaseReward
{
    //  PROPERTIES
    public string AnimalId { get; private set; }

    //  PUBLIC METHODS
    public AnimalReward(string animalId)
    {
        AnimalId = animalId;
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    public override void ReceiveReward()
    {
        if (SceneManager.GetActiveScene().name != "GardenScene")
        {
            MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(ApplyReward);
        }
        else
        {
            ApplyReward();
        }
    }

    public override bool IsReceivableFromDCh()
    {
        return MonoSingleton<GameController>.Instance.GetCharacterByName(AnimalId) == null;
    }

    //  PRIVATE METHODS
    private void ApplyReward()
    {
        // An id with no matching pet in the magic box grants nothing and opens no window.
        PetAnimal pet = MonoSingleton<GameController>.Instance.MagicBox.GetPetAnimalByName(AnimalId);
        if (pet != null)
        {
            pet.UnlockPetAndCreateCharacter();
            OpenMagicBox();
        }
    }

    private void OpenMagicBox()
    {
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ForceOpenMagicBox();
        UIMagicBoxWindow magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        magicBoxWindow.OpenPetsTab(true);
    }
}
