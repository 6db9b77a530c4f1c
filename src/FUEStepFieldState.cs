/*
 * Holds one tutorial step's settings as an asset loaded from Resources: grid positions of slots to
 * lock and measure, mask, popup and extra prefabs, and popup text and positions.
 */
using UnityEngine;

public class FUEStepFieldState : ScriptableObject {
    [System.Serializable]
    public struct Pos
    {
        public int x;
        public int y;
    }

    public Pos[] availSlotsPos;
    public Pos centerSlotPos;
    public Pos nearSlotPos;
    public GameObject maskPrefab;
    public GameObject popupPrefab;
    public GameObject[] prefabs;
    public string popupText;
    public Vector2 popupShownPos;
    public Vector2 popupHidePos;
    public Vector2 popupShownPos2;
    public Vector2 popupHidePos2;
    public GameObject[] popupItems;
}
