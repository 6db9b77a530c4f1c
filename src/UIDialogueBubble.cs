/*
 * The speech bubble element of GameUI; GameUI keeps a reference to it.
 */
using UnityEngine;

public class UIDialogueBubble : MonoBehaviour
{
}
