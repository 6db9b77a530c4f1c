/*
 * Scene component whose Start and Update callbacks are both empty.
 */
using UnityEngine;

public class UIChallengeController : MonoBehaviour
{
	void Start () {
	
	}
	
	void Update () {
	
	}
}
