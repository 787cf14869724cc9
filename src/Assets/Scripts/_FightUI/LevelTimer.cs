/*
 * Counts down a given number of seconds, showing minutes and seconds with a blinking separator,
 * and calls a callback when time runs out. Remaining time is measured on the realtime clock.
 * Starting again stops the previous countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class LevelTimer : MonoBehaviour
{
    public Text Minutes;
    public Text Seconds;
    public Text Seporate;

    private Action _onTimerEnd;
    private float _time;
    private Coroutine _timerCoroutine;

    public float TimeLeft
    {
        get
        {
            return _time - (Time.realtimeSinceStartup - _startTime);
        }
    }

    public void StartTimer(float time, Action onTimerEnd)
    {
        _time = time;
        _onTimerEnd = onTimerEnd;
        Debug.Log("starttimer");

        if (_timerCoroutine != null)
            StopCoroutine(_timerCoroutine);
        _timerCoroutine = StartCoroutine(TimerCoroutine());
    }

    float _startTime;

    private IEnumerator TimerCoroutine()
    {
        var delay = new WaitForSeconds(0.1f);
        _startTime = Time.realtimeSinceStartup;
        // WaitForSeconds uses scaled time, so with time scale zero the display freezes while the
        // realtime clock keeps running.
        while (_time > Time.realtimeSinceStartup - _startTime)
        {
            int avaible = (int)TimeLeft;
            Debug.Log("LevelTimer timeleft: " + avaible);
            if (avaible < 0)
                avaible = 0;
            // 125 seconds shows 2 and 5, with no zero padding. The separator is a colon on even
            // seconds and a space on odd ones.
            Minutes.text = (avaible / 60).ToString();
            Seconds.text = (avaible % 60).ToString();
            Seporate.text = avaible % 2 == 0 ? ":" : " ";
            yield return delay;
        }

        Debug.Log("LevelTimer end");
        if (_onTimerEnd != null)
            _onTimerEnd();
    }
}
