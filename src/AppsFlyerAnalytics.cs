/*
 * Sends attribution events to AppsFlyer on behalf of AnalyticsController. Start sets up the SDK
 * with the serialized dev key, debug flag and Android package name, and registers the device's
 * Android ID. Level events go out only for a fixed set of levels. Store purchases go out only when
 * their Google receipt parses and is not a test purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerAnalytics : MonoBehaviour
{
	[SerializeField]
	private string _appsFlyerDevKey;

	[SerializeField]
	private string _appleAppId;

	[SerializeField]
	private string _androidPackageName;

	[SerializeField]
	private bool _debugMode;

	private void Start()
	{
		AppsFlyer.setAppsFlyerKey(_appsFlyerDevKey);
		AppsFlyer.setIsDebug(_debugMode);
		AppsFlyer.setAppID(_androidPackageName);
		string androidId = GetAndroidId();
		Debug.Log("APPS FLYER ANDROID ID = " + androidId);
		AppsFlyer.setAndroidIdData(androidId);
	}


	/// <summary>
	/// Only levels 1, 5 and 20 are reported; ShouldTrackLevel scans this list, so level 5 passes
	/// and level 6 does not.
	/// </summary>
	int[] _levelsToTrack = new int[] { 1, 5, 20 };

	public void TrackLevelAchieved(int level)
	{
		if (!ShouldTrackLevel(level))
		{
			return;
		}

		var eventValues = new Dictionary<string, string>
		{
			{AnalyticsConstants.AF_LEVEL, level.ToString()}
		};

		AppsFlyer.trackRichEvent(AnalyticsConstants.AF_LEVEL_ACHIEVED, eventValues);
	}

	public void TrackPurchase(Product product)
	{
		// Revenue and currency come from the store's localized price and ISO currency code, and
		// quantity is always 1.
		var eventValues = new Dictionary<string, string>
		{
			{AnalyticsConstants.AF_REVENUE , System.Convert.ToSingle(product.metadata.localizedPrice).ToString(System.Globalization.CultureInfo.InvariantCulture)},
			{AnalyticsConstants.AF_CONTENT_ID, product.definition.id },
			{AnalyticsConstants.AF_CURRENCY, product.metadata.isoCurrencyCode},
			{AnalyticsConstants.AF_QUANTITY, "1"}
		};
		GoogleReceipt receipt = GetGoogleReceipt(product);
		// If the receipt fails to parse or marks a test purchase, the call ends and nothing is
		// sent. A real purchase adds the validation flag, transaction ID and order ID.
		if (receipt != null && !receipt.IsTestPurchase())
		{
			eventValues.Add(AnalyticsConstants.AF_VALIDATED, "true");
			eventValues.Add(AnalyticsConstants.AF_RECEIPT_ID, receipt.TransactionId);
			eventValues.Add(AnalyticsConstants.AF_ORDER_ID, receipt.OrderId);
		}
		else
		{
			return;
		}
		AppsFlyer.trackRichEvent(AnalyticsConstants.AF_PURCHASE, eventValues);
	}

	/// <summary>
	/// Sends a purchase with no receipt fields and no test or validation check.
	/// </summary>
	public void TrackPurchase(string productId, float revenue, string currency)
	{
		var eventValues = new Dictionary<string, string>
		{
			{AnalyticsConstants.AF_REVENUE , revenue.ToString(System.Globalization.CultureInfo.InvariantCulture)},
			{AnalyticsConstants.AF_CONTENT_ID, productId},
			{AnalyticsConstants.AF_CURRENCY, currency},
			{AnalyticsConstants.AF_QUANTITY, "1"}
		};
		AppsFlyer.trackRichEvent(AnalyticsConstants.AF_PURCHASE, eventValues);
	}

	/// <summary>
	/// Logs the error and returns null when the receipt cannot be parsed.
	/// </summary>
	private GoogleReceipt GetGoogleReceipt(Product product)
	{
		string receipt = product.receipt;
		GoogleReceipt googleReceipt = null;
		try
		{
			googleReceipt = new GoogleReceipt(receipt);
		}
		catch (System.Exception ex)
		{
			Debug.LogError("TrackAndroidPurchase parse receipt error: " + ex);
		}

		return googleReceipt;
	}


	/// <summary>
	/// Reads Settings.Secure's android_id through JNI, using the current activity's
	/// ContentResolver; this works only on an Android device.
	/// </summary>
	private string GetAndroidId()
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
		return secure.CallStatic<string>("getString", contentResolver, "android_id");
	}

	private bool ShouldTrackLevel(int level)
	{
		for (var i = 0; i < _levelsToTrack.Length; i++)
		{
			if (_levelsToTrack[i] == level)
			{
				return true;
			}
		}
		return false;
	}
}
