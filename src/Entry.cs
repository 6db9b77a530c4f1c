/*
 * On main menu start, begins social platform authentication, then logs a warning.
 */
using UnityEngine;

public class Entry : MonoBehaviour
{
	private void Start()
	{
        SocialServices.SocialServicesPlatform.Authenticate(false);

        Debug.LogWarning("Main menu scene loaded");
	}
}
