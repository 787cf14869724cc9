/*
 * Computes a tank's live stat values from its configured stats, installed technology levels and
 * timed bonuses. The constructor fills currentBonus from the tank entry, adds defaults for missing
 * stats, then adds each installed technology level's stat values. AddBonus and its timer callback
 * later raise and lower those sums. Readers get each sum times a per-stat coefficient, and the
 * physical values scale a fixed base figure by the Mobility or Speed product.
 */
using System.Collections.Generic;

public class TankParamsManager
{
    public enum TankPhysicalParam
    {
        Acceleration,
        MaxSpeed,
        RotateSpeed
    }

    /// <summary>
    /// Base figures that GetValue(TankPhysicalParam) scales by the stat products.
    /// </summary>
    private static readonly Dictionary<TankPhysicalParam, float> baseTankParams =
        new Dictionary<TankPhysicalParam, float>{
            {TankPhysicalParam.Acceleration, 80f},
            {TankPhysicalParam.MaxSpeed, 12f},
            {TankPhysicalParam.RotateSpeed, 0.69813174f}
    };

    /// <summary>
    /// Used only for stat types the tank entry does not list.
    /// </summary>
    private static readonly Dictionary<TankStat.StatType, float> defaultTankStats = new Dictionary<TankStat.StatType, float>{
        {TankStat.StatType.Damage, 1f},
        {TankStat.StatType.ShootSpeed, 1f},
        {TankStat.StatType.Health, 100f},
        {TankStat.StatType.Speed, 1f},
        {TankStat.StatType.Mobility, 1f}
    };

    //key - stats type, value - current tank stats with tech bonus
    private Dictionary<TankStat.StatType, float> currentBonus;
    /// <summary>
    /// Multipliers applied on every read, all starting at 1.
    /// </summary>
    private Dictionary<TankStat.StatType, float> additionCoefs;
    private List<BonusTimer> bonusTimers;

    public TankParamsManager(int tankID, int[] technologies)
    {
        var tank = TankParamsList.GetTank(tankID);
        currentBonus = new Dictionary<TankStat.StatType, float>();
        for (var i = 0; i < tank.Params.Length; i++)
        {
            currentBonus.Add(tank.Params[i].Type, tank.Params[i].Value);
        }

        additionCoefs = new Dictionary<TankStat.StatType, float>();
        // A stat type missing from both the tank entry and defaultTankStats throws
        // KeyNotFoundException.
        for (var i = 0; i < System.Enum.GetValues(typeof(TankStat.StatType)).Length; i++)
        {
            if (!currentBonus.ContainsKey((TankStat.StatType)i))
            {
                currentBonus.Add((TankStat.StatType)i, defaultTankStats[(TankStat.StatType)i]);
            }
            additionCoefs.Add((TankStat.StatType)i, 1f);
        }

        // technologies[i] is the 1-based installed level of Technologies[i], and 0 or less means
        // none; levels above the table are clamped to the last one, e.g. level 7 with 5 levels
        // uses Levels[4].
        for (var i = 0; i < technologies.Length; i++)
        {
            if (technologies[i] < 1)
            {
                continue;
            }

            var level = technologies[i] - 1;
            if (level >= TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels.Length)
            {
                level = TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels.Length - 1;
            }
            var lvl = TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels[level];
            for (var j = 0; j < lvl.TankStats.Length; j++)
            {
                // By this point every StatType is a key, so any stat a level lists can be added
                // to.
                currentBonus[lvl.TankStats[j].Type] += lvl.TankStats[j].Value;
            }
        }

        bonusTimers = new List<BonusTimer>();
    }

    /// <summary>
    /// Adds the value at once and registers a Timer whose callback removes this same BonusTimer,
    /// subtracting exactly what was added.
    /// </summary>
    public void AddBonus(TankStat.StatType type, float value, float time)
    {
        var timer = new BonusTimer(type, value);
        bonusTimers.Add(timer);
        timer.Timer = new Timer(time,() => { RemoveBonus(timer); });
        currentBonus[type] += value;
    }

    private void RemoveBonus(BonusTimer timer)
    {
        currentBonus[timer.BonusType] -= timer.Value;
        timer.Timer.Stop();
        bonusTimers.Remove(timer);
    }

    void OnDestroy()
    {
        for (var i = 0; i < bonusTimers.Count; i++)
        {
            if (bonusTimers[i].Timer != null) bonusTimers[i].Timer.Stop();
        }
    }

    /// <summary>
    /// Sum times coefficient, e.g. Health 100 plus 20 from armour with coefficient 0.5 gives 60.
    /// </summary>
    public float GetValue(TankStat.StatType type)
    {
        return currentBonus[type]*additionCoefs[type];
    }

    /// <summary>
    /// Computes the same product as GetValue(StatType).
    /// </summary>
    public float GetBonus(TankStat.StatType type)
    {
        return currentBonus[type]*additionCoefs[type];
    }

    /// <summary>
    /// Replaces or adds the multiplier for a type; every later read uses it.
    /// </summary>
    public void SetAdditionCoef(TankStat.StatType type, float coef)
    {
        if(additionCoefs.ContainsKey(type))
            additionCoefs[type] = coef;
        else
        {
            additionCoefs.Add(type, coef);
        }
    }

    /// <summary>
    /// E.g. a Speed product of 1.2 gives MaxSpeed 12 × 1.2 = 14.4; Acceleration and RotateSpeed
    /// both scale with Mobility.
    /// </summary>
    public float GetValue(TankPhysicalParam param)
    {
        switch (param)
        {
            case TankPhysicalParam.Acceleration:
                return baseTankParams[TankPhysicalParam.Acceleration] * currentBonus[TankStat.StatType.Mobility] *
                       additionCoefs[TankStat.StatType.Mobility];
            case TankPhysicalParam.MaxSpeed:
                return baseTankParams[TankPhysicalParam.MaxSpeed] * currentBonus[TankStat.StatType.Speed] *
                       additionCoefs[TankStat.StatType.Speed];
            case TankPhysicalParam.RotateSpeed:
                return baseTankParams[TankPhysicalParam.RotateSpeed] * currentBonus[TankStat.StatType.Mobility] *
                       additionCoefs[TankStat.StatType.Mobility];
        }
        return 0;
    }

    /// <summary>
    /// Records what a timed bonus added, so RemoveBonus can subtract it later.
    /// </summary>
    private class BonusTimer
    {
        public Timer Timer;
        public TankStat.StatType BonusType;
        public float Value;

        public BonusTimer(TankStat.StatType type, float value)
        {
            BonusType = type;
            Value = value;
        }
    }
}
