/*
 * Serializable strength range for bots, rolled by GetValue with an upper bound that scales with
 * difficulty; a match holds a list of them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BotStrenght
{
    public enum BotBehaviorType { Normal, Agressive, Fearful }

    public float Min;
    public float Max;
    public float DifficultyCoef;

    public float AdditionValue;

    public BotBehaviorType BehaviorType;

    public float GetValue(float difficulty)
    {
        // Upper bound is Max at difficulty 1 and Max*(1-DifficultyCoef) at difficulty 0.
        return Random.Range(Min, Max * (1f - DifficultyCoef) + Max * (DifficultyCoef * difficulty)) + AdditionValue;
    }
}

[System.Serializable]
public class BotStrenghtMatch
{
    public List<BotStrenght> BotStrenghts;
}
