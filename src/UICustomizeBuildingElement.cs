/*
 * One skin choice in the customization window: its picture (the sprite Resources
 * "UI/Buildings/<skin>"), its price and a mark when the player owns it. The window listens to its
 * button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICustomizeBuildingElement : MonoBehaviour
{
    public Button button;
    public Image skinImage;
    public TMP_Text priceText;
    public GameObject purchasedMark;

    public BuildingSkinOption SkinOption { get; private set; }

    public void SetSkin(BuildingSkinOption skinOption)
    {
        SkinOption = skinOption;
        name = skinOption.Name;
        skinImage.sprite = ResourceManager.GetResource<Sprite>("UI/Buildings", skinOption.Name);
        priceText.text = skinOption.Price.ToString();
        purchasedMark.SetActive(skinOption.Purchased);
    }
}
