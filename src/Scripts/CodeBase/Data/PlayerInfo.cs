/*
 * Stores each currency or resource as a float in secure SavePrefs under the key PlayerInfo plus
 * the enum name, and raises OnParamChanged with the new value on every Set. Add reads, adds and
 * writes back, so paying is Add of a negated Price. Check passes when the stored amount is at
 * least the value. Icons come lazily from MoneyIconsList.
 */
using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;

[Serializable]
public class Price
{
    public PlayerInfo.Param Type;
    public float Value;

    /// <summary>
    /// Builds a new Price and leaves the operand unchanged.
    /// </summary>
    public static Price operator -(Price price)
    {
        return new Price { Type = price.Type, Value = -price.Value };
    }
}

//Валюты и ресурсы игрока, хранятся в SavePrefs
public static class PlayerInfo
{
    public enum Param
    {
        Money,
        PremiumMoney,
        Fuel,
        Experience
    }

    private const float FullFuel = 12f;

    public static Event<Param, float> OnParamChanged = new Event<Param, float>();

    private static Dictionary<Param, Sprite> paramIcon;

    public static Dictionary<Param, Sprite> ParamIcon
    {
        get
        {
            // The dictionary is built once; when two entries share a type, the later sprite wins.
            if (paramIcon == null)
            {
                paramIcon = new Dictionary<Param, Sprite>();
                foreach (var icon in MoneyIconsList.Instance.Icons)
                {
                    paramIcon[icon.Type] = icon.Icon;
                }
            }
            return paramIcon;
        }
    }

    public static float Get(Param type)
    {
        // A missing key reads as full fuel (12) for Fuel and as 0 for the others.
        return SavePrefs.Get<float>("PlayerInfo" + type, type == Param.Fuel ? FullFuel : 0f, true);
    }

    public static void Set(Param type, float value)
    {
        SavePrefs.Set<float>("PlayerInfo" + type, value, true);
        OnParamChanged.Invoke(type, value);
    }

    public static void Add(Param type, float value)
    {
        // For example, 100 money plus -30 stores 70 and raises the event with 70.
        Set(type, Get(type) + value);
    }

    public static void Add(Price price)
    {
        Add(price.Type, price.Value);
    }

    public static bool Check(Param type, float value)
    {
        // An equal amount passes: 50 money covers a price of 50.
        return Get(type) >= value;
    }

    public static bool Check(Price price)
    {
        return Check(price.Type, price.Value);
    }
}
