// Stand-in for the Supersonic ads SDK (global namespace): a plain ads stand-in, no ad network is
// reached. After initRewardedVideo a rewarded video is always available; showRewardedVideo "shows"
// one. As with the SDK, the answers reach the game through the static SupersonicEvents events on a
// later frame: the SupersonicEvents component the game creates hands them on in its Update.
//   init:  onRewardedVideoInitSuccessEvent, onVideoAvailabilityChangedEvent(true)
//   show:  onRewardedVideoAdOpenedEvent, onVideoStartEvent, onVideoEndEvent,
//          onRewardedVideoAdRewardedEvent(placement "DefaultRewardedVideo", reward "Reward" x 1),
//          onRewardedVideoAdClosedEvent
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Supersonic
{
    public static readonly SupersonicAgent Agent = new SupersonicAgent();
}

public class SupersonicAgent
{
    private bool _initialized;

    public void start()
    {
        Debug.Log("Supersonic: start");
    }

    public void reportAppStarted()
    {
    }

    public void onPause()
    {
    }

    public void onResume()
    {
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        Debug.Log("Supersonic: init rewarded video for " + userId);
        _initialized = true;
        SupersonicEvents.QueueInitSuccess();
    }

    public bool isRewardedVideoAvailable()
    {
        return _initialized;
    }

    public void showRewardedVideo()
    {
        if (!_initialized)
        {
            Debug.LogWarning("Supersonic: rewarded video is not initialised");
            return;
        }
        Debug.Log("Supersonic: showing a rewarded video");
        SupersonicEvents.QueueRewardedVideoShown(new SupersonicPlacement("DefaultRewardedVideo", "Reward", 1));
    }
}

public class SupersonicConfig
{
    public static readonly SupersonicConfig Instance = new SupersonicConfig();

    public void setClientSideCallbacks(bool status)
    {
    }
}

public class SupersonicEvents : MonoBehaviour
{
    private static readonly Queue<Action> _pending = new Queue<Action>();

    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    private void Awake()
    {
        // The SDK's callback receiver lives as long as the app.
        gameObject.name = "SupersonicEvents";
        DontDestroyOnLoad(gameObject);
    }

    internal static void QueueInitSuccess()
    {
        _pending.Enqueue(() => onRewardedVideoInitSuccessEvent?.Invoke());
        _pending.Enqueue(() => onVideoAvailabilityChangedEvent?.Invoke(true));
    }

    internal static void QueueRewardedVideoShown(SupersonicPlacement placement)
    {
        _pending.Enqueue(() => onRewardedVideoAdOpenedEvent?.Invoke());
        _pending.Enqueue(() => onVideoStartEvent?.Invoke());
        _pending.Enqueue(() => onVideoEndEvent?.Invoke());
        _pending.Enqueue(() => onRewardedVideoAdRewardedEvent?.Invoke(placement));
        _pending.Enqueue(() => onRewardedVideoAdClosedEvent?.Invoke());
    }

    private void Update()
    {
        while (_pending.Count > 0)
        {
            _pending.Dequeue()();
        }
    }
}

public class SupersonicError
{
    private readonly int _code;
    private readonly string _description;

    public int getCode()
    {
        return _code;
    }

    public string getDescription()
    {
        return _description;
    }
}

public class SupersonicPlacement
{
    private readonly string _name;
    private readonly string _rewardName;
    private readonly int _rewardAmount;

    public SupersonicPlacement(string name, string rewardName, int rewardAmount)
    {
        _name = name;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return _name;
    }

    public string getRewardName()
    {
        return _rewardName;
    }

    public int getRewardAmount()
    {
        return _rewardAmount;
    }
}
