/*
 * Calls a callback now and then every interval seconds (every frame with the default 0) while its
 * object is active, until StopUpdater; a new StartUpdater replaces the callback. The HUD timers,
 * the loading progress and the challenge countdowns use it.
 */
using System;
using UnityEngine;

public class UIUpdater : MonoBehaviour
{
    public float interval;

    private Action _callback;
    private float _nextTime;

    public void StartUpdater(Action callback)
    {
        _callback = callback;
        _nextTime = Time.time + interval;
        if (_callback != null)
        {
            _callback();
        }
    }

    public void StopUpdater()
    {
        _callback = null;
    }

    private void Update()
    {
        if (_callback != null && Time.time >= _nextTime)
        {
            _nextTime = Time.time + interval;
            _callback();
        }
    }
}
