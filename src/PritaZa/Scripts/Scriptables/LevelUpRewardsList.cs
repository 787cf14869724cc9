/*
 * Calculates level-up rewards with a formula. The serialized items list loaded by Init is not read
 * by GetReward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class LevelUpReward {
	public int Money;
	public int Crystals;
	public bool Fuel = true;
}

[CreateAssetMenu(fileName = "Assets/Resources/LevelUpRewardsList", menuName = "GameConfigs/Base/LevelUpRewardsList", order = 1)]
public class LevelUpRewardsList : ScriptableObject {
	private static LevelUpRewardsList _current;

	public List<LevelUpReward> items;

	public static void Init() {
		if (_current != null) return;
		_current = Resources.Load<LevelUpRewardsList>("LevelUpRewardsList");
	}

	public static LevelUpReward GetReward(int level) {
		LevelUpReward reward = new LevelUpReward();
		// Every fifth level gives crystals and other levels give money. Level 10 gives 10
		// crystals, and level 7 gives 250 + 100 * 5 = 750 money. Fuel keeps its default of true.
		if ((level % 5) == 0) {
			reward.Crystals = 5 * (level / 5);
		}
		else {
			reward.Money = 250 + 100 * (level - 2);
		}
		return reward;
	}
}
