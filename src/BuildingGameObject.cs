/*
 * The scene object of a building, arriving with the location bundle. Its child objects are the
 * building's skins, named by skin name; SetSkin shows the named one and hides the others.
 * LocationController links it to the Building data of the same buildingName.
 */
using UnityEngine;

public class BuildingGameObject : MonoBehaviour
{
    public string buildingName;

    public void SetSkin(string skinName, BuildingTransitionType transition)
    {
        if (string.IsNullOrEmpty(skinName) || transform.Find(skinName) == null)
        {
            return;
        }
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(child.name == skinName);
        }

        Animator animator = GetComponent<Animator>();
        if (transition == BuildingTransitionType.Animated && animator != null)
        {
            animator.SetTrigger("change");
        }
    }
}
