/*
 * Asset holding the note strings for the loading screen. Instant loads it from Resources on first
 * access and caches it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/LoadingNote", menuName = "GameConfigs/Base/LoadingNote", order = 1)]
public class LoadingNote : ScriptableObject {
	public string[] Notes;
	private static LoadingNote _instant;

	public static LoadingNote Instant {
		get {
			if (_instant == null) {
				_instant = Resources.Load<LoadingNote>("LoadingNote");
			}
			return _instant;
		}
	}
}
