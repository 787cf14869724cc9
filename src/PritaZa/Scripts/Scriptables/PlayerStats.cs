/*
 * Keeps a static table of player statistics keyed by StatType and saves it as a tab and newline
 * separated string. Init loads the table, adds any missing stat with the value 0 and creates the
 * change event. For that reason GetStat, AddStat and DestroyObject all depend on Init having run.
 * Save has to be called to write the table back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Dordevel;

public static class PlayerStatsCounter {
	public static Event<StatType,float> OnStatChange = null;

	public enum EnemyType {
		Other,
		Tower,
		Jeep,
		Tank,
		Duelist
	}

	/// <summary>
	/// The explicit numbers are what gets saved, so changing one would attach saved values to a
	/// different stat.
	/// </summary>
	public enum StatType {
		//Игровой процесс - общая статистика
		EnemyKill = 4,
		Death = 6,
		CollectFuel = 15,
		DeathMatchKill = 17,
		DeathMatchWon = 19,
		DeathMatchStart = 18,
		BulletShot = 20,
		BulletHit = 21,

		//Игровой процесс - сложные убийства
		DoubleKill = 22,
		TripleKill = 23,
		RamKill = 26,
		SniperKill = 24,
		Revenge = 25,
		Rampage = 27,

		//Общая статистика по экономике
		MoneyGain = 0,
		PremiumMoneyGain = 1,
		ExpGain = 2,
		LevelGained = 3,
		CollectHealth = 12,
		CollectCoin = 13,
		CollectDiamond = 14,
	}
	private static Dictionary<StatType,float> _statCounter;
	private static bool _initialized;
	/// <summary>
	/// Counts only two cases: the current player dying on the Friend side, and any kill on the
	/// Enemy side. Other targets change nothing.
	/// </summary>
	public static void DestroyObject(DestroybleObject target, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
		if (target.faction == DestroybleObject.Faction.Friend) {
			if (target.Type == DestroybleObject.ObjectType.CurrentPlayer) {
				_statCounter[StatType.Death]++;
			}
		}
		else if (target.faction == DestroybleObject.Faction.Enemy) {
			_statCounter[StatType.EnemyKill]++;
		}
	}

	public static float GetStat(StatType type) {
		return _statCounter[type];
	}

	public static void AddStat(StatType type, float count = 1) {
		_statCounter[type] += count;
		// Listeners receive the new running total, not the amount added.
		OnStatChange.Invoke(type, _statCounter[type]);
	}

    public static void Init() {
		if (_initialized) return;
        // The string key is read first. The dictionary stored under the other key is used only
        // when no string has been saved.
        if (SavePrefs.HasKey("PlayerStatsCounter_StatCounter_str")) {
            _statCounter = FromString(SavePrefs.GetString("PlayerStatsCounter_StatCounter_str", string.Empty));
        } else {
            _statCounter = SavePrefs.Get<Dictionary<StatType, float>>("PlayerStatsCounter_StatCounter", new Dictionary<StatType, float>());
        }

        // Every enum value gets an entry so that indexer increments never hit a missing key.
        Array allstats = Enum.GetValues(typeof(StatType));
        for (int i = 0; i < allstats.Length; i++) {
            if (!_statCounter.ContainsKey((StatType) allstats.GetValue(i))) {
                _statCounter.Add((StatType)allstats.GetValue(i), 0);
            }
        }

        OnStatChange = new Event<StatType, float>();
		_initialized = true;
    }

    public static string ToString(Dictionary<StatType, float> statsDictionary) {
        char delimiterChar = '\t';
        char delimiterStat = '\n';

        StringBuilder builder = new StringBuilder();
        foreach (var stat in statsDictionary) {
            // Zero stats are left out because Init restores them. For example, {Death: 3,
            // MoneyGain: 0} becomes "6\t3\n".
            if (stat.Value != 0) {
                builder.Append((int)stat.Key);
                builder.Append(delimiterChar);
                builder.Append(stat.Value.ToString(CultureInfo.InvariantCulture));
                builder.Append(delimiterStat);
            }
        }
        return builder.ToString();
    }

    public static Dictionary<StatType, float> FromString(string str) {
        char delimiterChar = '\t';
        char delimiterStat = '\n';

        Dictionary<StatType, float> result = new Dictionary<StatType, float>();

        if (string.IsNullOrEmpty(str)) {
            return result;
        }

        // The trailing newline produces an empty piece, which the length check skips.
        string[] split = str.Split(delimiterStat);
        for (int i = 0; i < split.Length; i++) {
            string[] tmpData = split[i].Split(delimiterChar);
            if (tmpData.Length < 2) {
                continue;
            }
            // Commas are turned into dots so that values written with a comma decimal separator
            // still parse. A repeated stat ID throws from Add.
            result.Add((StatType)Convert.ToInt32(tmpData[0]), Convert.ToSingle(tmpData[1].Replace(',', '.'), CultureInfo.InvariantCulture));
        }
        return result;
    }

    public static void Save() {
        SavePrefs.SetString("PlayerStatsCounter_StatCounter_str", ToString(_statCounter));
	}
}
