/*
 * Holds references to the pet feeding status icons and to the reward and feed buttons; it has no
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGardenPlantation : MonoBehaviour
{
    public GameObject NeedEatIcon;
    public GameObject GetRewardIcon;
    public GameObject BetweenEatIcon;
    public Button GetRewardButton;
    public Button FeedPetButton;

}
