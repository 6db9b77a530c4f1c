/*
 * The "PetRewardPopup": shows the pet that gave a reward and the reward drawn (its icon, a copy of
 * the prefab Resources "UI/Rewards/<icon name>", and its amount text). The claim button closes it
 * as accepted, and the opener's callback then grants the reward.
 */
using TMPro;
using UnityEngine;

public class UIPetRewardPopup : UIPopupWindow
{
    public const string ICONS_PATH = "UI/Rewards";

    public TMP_Text petNameText;
    public TMP_Text rewardText;
    public Transform rewardIconContainer;

    public void SetData(PetAnimal pet)
    {
        petNameText.text = Language.Get(pet.CharacterName, "Journal");
    }

    public void SetData(BaseReward reward)
    {
        rewardText.text = reward.GetUIText();

        foreach (Transform child in rewardIconContainer)
        {
            Destroy(child.gameObject);
        }
        GameObject icon = ResourceManager.GetResource<GameObject>(ICONS_PATH, reward.GetUIPrefabName());
        if (icon != null)
        {
            Instantiate(icon, rewardIconContainer, false);
        }
    }

    public void OnClaimButtonClick()
    {
        CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
    }
}
