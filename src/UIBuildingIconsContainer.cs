/*
 * The garden HUD's layer for icons over buildings (a field of the GameUI window).
 */
using UnityEngine;

public class UIBuildingIconsContainer : MonoBehaviour
{
}
