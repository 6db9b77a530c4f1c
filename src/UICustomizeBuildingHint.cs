/*
 * The hint beside the chosen element of the customization window: "free" in a free
 * customization, "owned" for a skin the player has, else the skin's price in coins.
 */
using TMPro;
using UnityEngine;

public class UICustomizeBuildingHint : MonoBehaviour
{
    public TMP_Text hintText;

    public void HideHint()
    {
        gameObject.SetActive(false);
    }

    public void ShowHint(UICustomizeBuildingElement element, bool free)
    {
        gameObject.SetActive(true);
        transform.position = element.transform.position;

        BuildingSkinOption option = element.SkinOption;
        if (free)
        {
            hintText.text = Language.Get("CustomizeBuilding.Free", "Common");
        }
        else if (option.Purchased)
        {
            hintText.text = Language.Get("CustomizeBuilding.Owned", "Common");
        }
        else
        {
            hintText.text = option.Price.ToString();
        }
    }
}
