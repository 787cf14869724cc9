/*
 * Keeps a UTC clock that advances with Android's SystemClock.elapsedRealtime instead of the device
 * wall clock, so changing the phone's clock does not change game time. Init creates one persistent
 * GameObject holding the component. Load restores the saved time, then starts a coroutine that
 * tries to move the clock forward to a server timestamp and another that saves every 3 seconds.
 * Each read of Time calls UpdateTime, which adds the milliseconds that passed on the boot clock
 * since the previous read. The static members dereference the instance, so Init must run before
 * any of them are used.
 */
using System;
using System.Collections;
using UnityEngine;
using Dordevel;

public class SynchronizedTime : MonoBehaviour {
	private static SynchronizedTime _instantinate;
	private static AndroidJavaClass _timerReceiver;
	public static bool Initialized { get; private set; }

	public bool Synchronized { get; private set; }
	private DateTime _currentTime;
	private long _lastTimerTime;
	private Coroutine _serverSynchroCoroutine;

	public static void Init() {
		if (_instantinate != null) {
			return;
		}

		// The instance is assigned before Load runs because Load reads Time, which goes through
		// the instance.
		_instantinate = new GameObject("SynchronizedTime").AddComponent<SynchronizedTime>();
		_instantinate.Load();
		Initialized = true;
	}

	private void Load() {
		DontDestroyOnLoad(this);
		Synchronized = false;
		if (SavePrefs.HasKey("LastSynchroTime", true)) {
			_currentTime = new DateTime(SavePrefs.Get<long>("LastSynchroTime", 0L, true));
			_lastTimerTime = SavePrefs.Get<long>("LastTimerTime", 0L, true);
			long lastBootTime = GetBootTime();
			// A larger boot reading means no reboot since the save, so the gap is added: saved
			// 10000 ms, now 70000 ms adds 60 s. After a reboot the gap is not known, so the saved
			// time is kept unchanged.
			if (lastBootTime > _lastTimerTime) {
				_currentTime = _currentTime.AddMilliseconds(lastBootTime - _lastTimerTime);
				_lastTimerTime = lastBootTime;
			}

		}
		else {
			_currentTime = DateTime.UtcNow;
			_lastTimerTime = GetBootTime();
		}

		_playedDays = SavePrefs.GetInt("PlayedDays", 0, true);
		if (SavePrefs.HasKey("LastDayUpdate", true)) {
			_nextDayUpdate = new DateTime(SavePrefs.Get<long>("LastDayUpdate", 0L, true));
		}
		else {
			_nextDayUpdate = Time.AddDays(1);
		}
		_serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
		StartCoroutine("SaveCoroutine");
	}

	public static void Save() {
		if (_instantinate == null) return;
		// Reading Time first runs UpdateTime, so the saved ticks and LastTimerTime describe the
		// same moment.
		SavePrefs.Set<long>("LastSynchroTime", Time.Ticks, true);
		SavePrefs.Set<long>("LastTimerTime", _instantinate._lastTimerTime, true);
		SavePrefs.SetInt("PlayedDays", _instantinate._playedDays, true);
		SavePrefs.Set<long>("LastDayUpdate", _instantinate._nextDayUpdate.Ticks, true);
	}

	public static DateTime Time {
		get {
			_instantinate.UpdateTime();
			return _instantinate._currentTime;
		}
	}

	private void UpdateTime() {
		long currentBootTime = GetBootTime();
		// The boot clock restarts at zero after a reboot, so a smaller reading only resets the
		// reference point and adds nothing.
		if (currentBootTime < _lastTimerTime) {
			_lastTimerTime = currentBootTime;
			return;
		}
		// Example: reference 5000 ms, now 8000 ms, so 3 s are added and 8000 becomes the new
		// reference.
		_currentTime = _currentTime.AddMilliseconds(currentBootTime - _instantinate._lastTimerTime);
		_lastTimerTime = currentBootTime;
	}

	public static void TimeForward(float seconds) {
	}

	private IEnumerator SynchronizeCoroutine() {
		var tryDelay = new WaitForSeconds(5.0f);
		while (!Synchronized) {
			var request = new WWW("http://api.dordevel.org/timestamp.php");
			yield return request;
			long serverTime = 0;
			// If parsing fails, serverTime stays 0 and the loop waits 5 s before retrying.
			long.TryParse(request.text, out serverTime);
			request.Dispose();
			if (serverTime > 0) {
				// The server value is read as seconds since the Unix epoch.
				DateTime newServerTime = new DateTime(1970, 1, 1).AddSeconds(serverTime);
				// The clock only ever moves forward, so an older server time is ignored. The loop
				// still ends at the break, and Synchronized stays false.
				if (newServerTime > Time) {
					_currentTime = newServerTime;
					_lastTimerTime = GetBootTime();
					Synchronized = true;
				}
				break;
			}
			else {
				yield return tryDelay;
			}
		}
		// Clearing the handle lets the focus and pause handlers start a new attempt.
		_serverSynchroCoroutine = null;
	}

	public static long GetBootTime() {
		if (_timerReceiver == null) {
			_timerReceiver = new AndroidJavaClass("android.os.SystemClock");
		}

		// Returns milliseconds since boot, and this count includes time spent in deep sleep.
		return _timerReceiver.CallStatic<long>("elapsedRealtime");
	}

	private IEnumerator SaveCoroutine() {
		var saveDelay = new WaitForSeconds(3.0f);
		while (true) {
			yield return saveDelay;
			Save();
		}
	}

	void OnApplicationQuit() {
		Save();
	}

	void OnApplicationFocus(bool hasFocus) {
		if (hasFocus) {
			if (_serverSynchroCoroutine == null) {
				_serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
			}
		}
		else {
			//Сохраняем на случай "убийства процесса" без вызова OnApplicationQuit или OnApplicationPause(true)
			Save();
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			if (_serverSynchroCoroutine == null) {
				_serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
			}
		}
		else {
			Save();
		}
	}

	private int _playedDays;

	private DateTime _nextDayUpdate;

	public static int DaysPlayed {
		get {
			RefreshDays();
			return _instantinate._playedDays;
		}
	}

	private static void RefreshDays() {
		// Catches up several days at once. For example, with the mark at day 1 10:00 and Time at
		// day 3 12:00, the counter rises by 2 and the mark moves to day 3 10:00.
		while (_instantinate._nextDayUpdate < Time) {
			_instantinate._playedDays++;
			_instantinate._nextDayUpdate = _instantinate._nextDayUpdate.AddDays(1);
		}
	}

	public static TimeSpan TimeToDayUpdate {
		get {
			RefreshDays();
			return _instantinate._nextDayUpdate - Time;
		}
	}

}
