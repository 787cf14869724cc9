/*
 * Grants upgrade achievements. The achievement list asset is loaded on first use and the installed
 * technology levels are summed. Each Upgrades achievement whose threshold is reached and that is
 * not yet flagged is then flagged in secure SavePrefs and pays its reward.
 */
using System;
using Dordevel;
using UnityEngine;

public static class AchivmentsManager
{
    public enum AchivmentType
    {
        Stat,
        Upgrades
    }

    [Serializable]
    public class AchivmentCreateInfo
    {
        public int ID;
        public string Name;
        public string Description;
        public Sprite Icon;
        public AchivmentType Type;
        //для AchivmentType.Stat
        public PlayerStatsCounter.StatType Stat;
        public float Value;
        public Price Reward;
    }

    private static AchivmentsList list;

    //Достижения за улучшения: считаются все установленные уровни технологий на всех танках
    public static void UpgradesChanged()
    {
        if (list == null)
            list = Resources.Load<AchivmentsList>("AchivmentsList");

        // For example, tank 0 with levels {2,1} and tank 3 with {1} give 4 upgrades.
        int upgrades = 0;
        foreach (int[] levels in StaticData.Technologies.Values)
            foreach (int level in levels)
                upgrades += level;

        foreach (AchivmentCreateInfo info in list.AchivmentsInfo)
        {
            if (info.Type != AchivmentType.Upgrades || upgrades < info.Value || SavePrefs.Get("Achivment" + info.ID, false, true))
                continue;
            // The flag is set by ID before the reward is paid, so a later call skips this
            // achievement.
            SavePrefs.Set("Achivment" + info.ID, true, true);
            PlayerInfo.Add(info.Reward);
            Debug.Log("Achivment " + info.Name + ": " + info.Reward.Value + " " + info.Reward.Type);
        }
    }
}
