/*
 * Reports every ad as available; showing one only logs it and credits the viewer at once through
 * OnAdViewed, with no video.
 */
using UnityEngine;

public class TestAdsProvider : IAdsProvider
{
	public void InitializeProvider()
	{
	}

	public bool IsAdAvailable(AdType type)
	{
		return true;
	}

	public void ShowAdvertising(AdType type)
	{
		Debug.Log("ShowAdvertising " + type);
		GameController.Instance.Ads.OnAdViewed();
	}
}
