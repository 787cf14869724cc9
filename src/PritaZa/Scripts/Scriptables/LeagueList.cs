/*
 * Holds league definitions and per-league reward tiers in a ScriptableObject loaded from Resources
 * "LeagueList". Init indexes both arrays by ID into static dictionaries, and each getter calls
 * Init first. Lookups use the dictionary indexer, so an unknown ID throws KeyNotFoundException.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class LeagueInfo {
	public string Name;
	public int ID;
	public Sprite Icon;
}

[Serializable]
public class LeagueReward {
	public int LeagueID;
	[Serializable]
	public class Reward {
		public Price[] Rewards;
	}
	public Reward[] Rewards;
}


[CreateAssetMenu(fileName = "Assets/Resources/LeagueList", menuName = "GameConfigs/Base/LeagueList", order = 1)]
public class LeagueList : ScriptableObject {
	private static LeagueList _instance;
	public LeagueInfo[] Leagues;
	public LeagueReward[] LeaguesRewards;

	private static Dictionary<int,LeagueInfo> leaguesDictionary;
	private static Dictionary<int,LeagueReward> rewardsDictionary;

	public static void Init() {
		if (_instance != null) return;

		_instance = Resources.Load<LeagueList>("LeagueList");

		leaguesDictionary = new Dictionary<int, LeagueInfo>();
		for (int i = 0; i < _instance.Leagues.Length; i++) {
			// Duplicate league IDs make Add throw during Init.
			leaguesDictionary.Add(_instance.Leagues[i].ID, _instance.Leagues[i]);
		}

		rewardsDictionary = new Dictionary<int, LeagueReward>();
		for (int i = 0; i < _instance.LeaguesRewards.Length; i++) {
			rewardsDictionary.Add(_instance.LeaguesRewards[i].LeagueID, _instance.LeaguesRewards[i]);
		}
	}

	public static int GetLeagueCount() {
		Init();
		return leaguesDictionary.Count;
	}

	public static LeagueInfo GetLeague(int id) {
		Init();
		return leaguesDictionary[id];
	}

	public static Price[] GetRewards(int league, int rewardId) {
		Init();
		return rewardsDictionary[league].Rewards[rewardId].Rewards;
	}
}
