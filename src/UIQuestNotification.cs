/*
 * The quest notice element of GameUI; GameUI keeps a reference to it.
 */
using UnityEngine;

public class UIQuestNotification : MonoBehaviour
{
}
