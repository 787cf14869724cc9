using System;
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
}
