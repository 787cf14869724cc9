/*
 * Runs shared timers. Callers add actions for an UpdaterType to a static dictionary. One
 * persistent GlobalUpdater, created on the first AddListener, calls the Seconds1000msRealtime
 * actions once per second of unscaled time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Общие таймеры: раз в период вызывает подписчиков
public class GlobalUpdater : MonoBehaviour
{
    public enum UpdaterType
    {
        Seconds1000msRealtime
    }

    private static GlobalUpdater _instance;
    private static readonly Dictionary<UpdaterType, Action> _listeners = new Dictionary<UpdaterType, Action>();

    private float _realtime;

    public static void AddListener(UpdaterType type, Action action)
    {
        if (_instance == null)
        {
            _instance = new GameObject("GlobalUpdater").AddComponent<GlobalUpdater>();
            DontDestroyOnLoad(_instance.gameObject);
        }
        Action listeners;
        _listeners.TryGetValue(type, out listeners);
        // A missing key leaves listeners null, and null + action is just action.
        _listeners[type] = listeners + action;
    }

    public static void RemoveListener(UpdaterType type, Action action)
    {
        Action listeners;
        if (_listeners.TryGetValue(type, out listeners))
            _listeners[type] = listeners - action;
    }

    void Update()
    {
        _realtime += Time.unscaledDeltaTime;
        if (_realtime < 1f)
            return;
        // Subtracting instead of zeroing keeps the remainder: 1.02 s leaves 0.02 s toward the next
        // tick.
        _realtime -= 1f;

        Action listeners;
        if (_listeners.TryGetValue(UpdaterType.Seconds1000msRealtime, out listeners) && listeners != null)
            listeners();
    }
}
