/*
 * Loads the rank table from Resources once and maps a player level to a rank. The items are
 * expected to be sorted by ascending Level.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Assets/Resources/RankList", menuName = "GameConfigs/Base/RankList", order = 1)]
public class RankList : ScriptableObject {
	private static RankList _current;

	public List<RankInfo> items;

	public static void Init() {
		if (_current != null) return;
		_current = Resources.Load<RankList>("RankList");
	}

	public static RankInfo GetRankInfo(int level) {
		Init();
		// Returns the last rank whose Level is at most the given level. With thresholds 1, 5 and
		// 10, level 7 stops at i = 2 and returns items[1]. Levels at or above 10 fall through to
		// the last item.
		for (int i = 1; i < _current.items.Count; i++) {
			if (level < _current.items[i].Level) {
				return _current.items[i - 1];
			}
		}
		return _current.items[_current.items.Count - 1];
	}
	
	/// <summary>
	/// Returns a rank only when the level exactly equals a threshold, otherwise null. The search
	/// starts at index 1, so the first rank is never returned.
	/// </summary>
	public static RankInfo GetRankInfoOnLevel(int level) {
		Init();
		for (int i = 1; i < _current.items.Count; i++) {
			if (level < _current.items[i].Level) {
				return null;
			}
			if (level == _current.items[i].Level) {
				return _current.items[i];
			}
		}
		return null;
	}
}
