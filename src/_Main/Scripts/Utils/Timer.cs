/*
 * Each frame the countdown subtracts scaled time, or unscaled time when realtime is set, passes
 * the remainder clamped at 0 to onTick, and calls onEnd once the remainder is 0 or less. The
 * runner object is made on first use and kept across scene loads, so timers continue after the
 * scene that started them is gone. Stop cancels a timer before its end.
 */
using System;
using System.Collections;
using UnityEngine;

//Таймер без своего компонента: отсчёт идёт корутиной общего объекта
public class Timer
{
    private static EmptyBehaviour _runner;
    private readonly Coroutine _coroutine;

    public Timer(float time, Action onEnd, bool realtime = false) : this(time, onEnd, realtime, null)
    {
    }

    private Timer(float time, Action onEnd, bool realtime, Action<float> onTick)
    {
        if (_runner == null)
        {
            _runner = new GameObject("Timers").AddComponent<EmptyBehaviour>();
            UnityEngine.Object.DontDestroyOnLoad(_runner.gameObject);
        }
        _coroutine = _runner.StartCoroutine(Run(time, onEnd, realtime, onTick));
    }

    public static Timer StartTimer(float time, Action onEnd, bool realtime, Action<float> onTick)
    {
        return new Timer(time, onEnd, realtime, onTick);
    }

    public void Stop()
    {
        if (_runner != null) _runner.StopCoroutine(_coroutine);
    }

    private static IEnumerator Run(float time, Action onEnd, bool realtime, Action<float> onTick)
    {
        do
        {
            // The loop waits a frame before the first check, so a time of 0 or less still ends one
            // frame later rather than at once.
            yield return null;
            time -= realtime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (onTick != null) onTick(Math.Max(time, 0f));
        } while (time > 0f);
        if (onEnd != null) onEnd();
    }
}
