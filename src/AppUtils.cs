/*
 * Platform helpers: opening links with a Facebook-app route, composing mailto links, choosing the
 * user id sent to services, and reading the current Unix time in milliseconds.
 */
using UnityEngine;
using System;
using static SocialServices;

public static class AppUtils
{
	public static void OpenLinkInNewTab(string url, bool isfbLink = false)
	{
		if (!isfbLink)
		{
			Application.OpenURL(url);
			return;
		}

		if (CheckPackageAppIsPresent("com.facebook.katana"))
		{
			Application.OpenURL("fb://page/000000000000000");
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	public static void SendEmail(string email, string subject, string body)
	{
		string mail = $"mailto:{email}?subject={EscapeURL(subject)}&body={EscapeURL(body)}";
		Application.OpenURL(mail);
	}

	public static string EscapeURL(string url)
	{
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

	public static void ShowInviteButton()
	{
	}

	public static void ShowFacebookIdInWeb()
	{
	}

	private static bool CheckPackageAppIsPresent(string package)
	{
		// Asks Android's PackageManager through JNI for every installed package and compares the
		// names one by one, so this needs a running Android activity.
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject PackageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

		AndroidJavaObject installedPackages = PackageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
		int size = installedPackages.Call<int>("size");
		for (int i = 0; i < size; i++)
		{
			AndroidJavaObject jo = installedPackages.Call<AndroidJavaObject>("get", i);
			string packageName = jo.Get<String>("packageName");

			if (packageName.CompareTo(package) == 0)
			{
				return true;
			}
		}


		return false;
	}

	public static string GetActualUserId(bool forAuth)
	{
		// Precedence: a Facebook login wins, then the social platform's id, then the device id.
		// With forAuth set, the Facebook access token string is returned instead of the user id.
		string uniqueUserId = SystemInfo.deviceUniqueIdentifier;
		if (SocialServicesPlatform.IsAuthenticated())
		{
			uniqueUserId = SocialServicesPlatform.GetLocalUserId();
		}
		if (FacebookActions.IsFacebookLoggedIn())
		{
            if (forAuth)
            {
                uniqueUserId = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
            else
            {
                uniqueUserId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }
        }

		return uniqueUserId;
	}
	
	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	public static long GetCurrentUnixTimestampMillis()
	{
		var timeSpan = DateTime.UtcNow - UnixEpoch;
		// Milliseconds since the UTC Unix epoch, truncated.
		return (long)timeSpan.TotalMilliseconds;
	}
}
