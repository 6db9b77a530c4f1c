/*
 * Connects the Supersonic rewarded-video SDK to the game's ad system through IAdsProvider. Init
 * starts the SDK agent, and InitializeProvider then asks for rewarded-video setup. The SDK answers
 * through static SupersonicEvents, which this object listens to while it is enabled. IsAdAvailable
 * stays false until the init-success event arrives. A granted reward credits the player through
 * GameController.Instance.Ads.OnAdViewed. A closed video or a change in availability makes the
 * same Ads object refresh through UpdateAds.
 */
using UnityEngine;

public class SuperSonicAdsProvider : MonoSingleton<SuperSonicAdsProvider>, IAdsProvider
{
	/// <summary>
	/// Makes sure InitializeProvider runs its SDK setup at most once per instance, however often it
	/// is called.
	/// </summary>
	private bool _initCalled;
	/// <summary>
	/// Only the init-success event sets this to true; an init failure leaves it false, so
	/// IsAdAvailable stays false.
	/// </summary>
	private bool _rewardedVideoInitialized;

	protected override void Init()
	{
		base.Init();

		// The SupersonicEvents component gets its own new GameObject so the SDK has a receiver for
		// its callbacks. Those callbacks reach the static events hooked up in OnEnable.
		new GameObject().AddComponent<SupersonicEvents>();

		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("Supersonic.Agent.start");
		}

		Supersonic.Agent.start();
		Supersonic.Agent.reportAppStarted();
		SupersonicConfig.Instance.setClientSideCallbacks(true);
	}

	/// <summary>
	/// Every subscription here has a matching removal in OnDisable; a handler added in one place
	/// and not the other would stay attached to the static events after disable.
	/// </summary>
	private void OnEnable()
	{
		SupersonicEvents.onRewardedVideoInitSuccessEvent += OnRewardedVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent += OnRewardedVideoInitFail;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += OnVideoRewardedVideoAdOpened;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += OnVideoRewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoAdClosedEvent += OnVideoRewardedVideoAdClosed;
		SupersonicEvents.onVideoAvailabilityChangedEvent += OnVideoAvailabilityChanged;
		SupersonicEvents.onVideoStartEvent += OnVideoStart;
		SupersonicEvents.onVideoEndEvent += OnVideoEnd;
	}

	private void OnDisable()
	{
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= OnRewardedVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent -= OnRewardedVideoInitFail;
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= OnVideoRewardedVideoAdOpened;
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= OnVideoRewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoAdClosedEvent -= OnVideoRewardedVideoAdClosed;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= OnVideoAvailabilityChanged;
		SupersonicEvents.onVideoStartEvent -= OnVideoStart;
		SupersonicEvents.onVideoEndEvent -= OnVideoEnd;
	}

	/// <summary>
	/// Passes app pause and resume on to the SDK agent.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			Supersonic.Agent.onPause();
		}
		else
		{
			Supersonic.Agent.onResume();
		}
	}

	private void OnRewardedVideoInitSuccess()
	{
		_rewardedVideoInitialized = true;
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnRewardedVideoInitSuccess");
		}
	}

	private void OnRewardedVideoInitFail(SupersonicError error)
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnRewardedVideoInitFail " + error.getDescription() + " " + error.getCode());
		}
	}

	private void OnVideoRewardedVideoAdOpened()
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdOpened");
		}
	}

	private void OnVideoRewardedVideoAdRewarded(SupersonicPlacement placement)
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdRewarded " + placement.getPlacementName() + " " + placement.getRewardAmount() + " " + placement.getRewardName());
		}
		// The viewer is credited here; the close handler only refreshes ad state.
		GameController.Instance.Ads.OnAdViewed();
	}

	private void OnVideoRewardedVideoAdClosed()
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdClosed");
		}
		GameController.Instance.Ads.UpdateAds();
	}

	private void OnVideoAvailabilityChanged(bool available)
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoAvailabilityChanged " + available);
		}
		GameController.Instance.Ads.UpdateAds();
	}

	private void OnVideoStart()
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoStart");
		}
	}

	private void OnVideoEnd()
	{
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("SUPERSONIC::OnVideoEnd");
		}
	}

	public void InitializeProvider()
	{
		if (_initCalled)
		{
			return;
		}

		_initCalled = true;
		// The device's unique identifier is used as the SDK user id.
		string userId = SystemInfo.deviceUniqueIdentifier;
		string appKey = ResourceManager.GetAdsSettings().SuperSonicAppKey;
		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("Try to initialize supersonic rewarded video: " + userId + " " + appKey);
		}
		Supersonic.Agent.initRewardedVideo(appKey, userId);
		Supersonic.Agent.shouldTrackNetworkState(true);
	}

	public bool IsAdAvailable(AdType type)
	{
		return _rewardedVideoInitialized && Supersonic.Agent.isRewardedVideoAvailable();
	}

	/// <summary>
	/// The type argument is ignored; this always shows a rewarded video.
	/// </summary>
	public void ShowAdvertising(AdType type)
	{
		Debug.Log("Is ad available " + Supersonic.Agent.isRewardedVideoAvailable());
		Supersonic.Agent.showRewardedVideo();
	}
}
