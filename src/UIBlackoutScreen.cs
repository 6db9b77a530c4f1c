/*
 * The darkening backdrop element of GameUI; GameUI keeps a reference to it.
 */
using UnityEngine;

public class UIBlackoutScreen : MonoBehaviour
{
}
