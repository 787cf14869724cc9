/*
 * Holds the player profile and ownership data in static fields. Load fills every field from secure
 * SavePrefs and uses starting defaults for missing keys, and Save writes all of them back under
 * the same names. Callers change the fields directly and persist them by calling Save.
 */
using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;

[Serializable]
public class PlayerParams
{
    public string Name;
    public string Region;
    public int Level;
    public int League;
    public int TankID;
    public string Clan;
    public string ClanName;
    //[0] камуфляж, [1] верхняя наклейка, [2] боковая наклейка
    public List<int> EquipedCards;
}

//Профиль игрока, хранится в SavePrefs
public static class StaticData
{
    public static PlayerParams PlayerParams;
    //ключ - ID танка, значение - уровни технологий по ID технологии
    public static Dictionary<int, int[]> Technologies;
    //ключ - ID танка, значение - как EquipedCards
    public static Dictionary<int, int[]> TanksEquipment;
    //Key - ID технологии, Value - ID танка
    public static List<ValuePair<int, int>> TechnologiesDelivered;
    //Key - ID технологии, Value - начало доставки (Ticks), SecondValue - ID танка; null - доставки нет
    public static ValueTriple<int, long, int> TechnologyDelivery;
    public static List<int> BoughtTanks;
    public static List<int> BoughtCamouflages;
    public static List<int> BoughtDecals;
    public static bool InappDone;
    public static bool IsPremium { get; private set; }

    public static void Load()
    {
        // A player counts as new only when no PlayerParams key exists. A new player gets a
        // generated name, a region from the system language, level 1 and three empty card slots.
        bool newPlayer = !SavePrefs.HasKey("PlayerParams", true);
        PlayerParams = newPlayer
            ? new PlayerParams {
                Name = NameGenerator.GetName(),
                Region = CountryFlagsList.GetCountryByLang(Application.systemLanguage),
                Level = 1,
                Clan = string.Empty,
                ClanName = string.Empty,
                EquipedCards = new List<int> { 0, 0, 0 }
            }
            : SavePrefs.Get<PlayerParams>("PlayerParams", null, true);
        Technologies = SavePrefs.Get("Technologies",
            new Dictionary<int, int[]> { { 0, new int[Enum.GetValues(typeof(Technology.Type)).Length] } }, true);
        // The default is three zero slots, which matches the EquipedCards layout.
        TanksEquipment = SavePrefs.Get("TanksEquipment", new Dictionary<int, int[]> { { 0, new int[3] } }, true);
        TechnologiesDelivered = SavePrefs.Get("TechnologiesDelivered", new List<ValuePair<int, int>>(), true);
        // The null default means no delivery is running.
        TechnologyDelivery = SavePrefs.Get<ValueTriple<int, long, int>>("TechnologyDelivery", null, true);
        // Tank 0 and camouflage 0 start owned, while no decals do.
        BoughtTanks = SavePrefs.Get("BoughtTanks", new List<int> { 0 }, true);
        BoughtCamouflages = SavePrefs.Get("BoughtCamouflages", new List<int> { 0 }, true);
        BoughtDecals = SavePrefs.Get("BoughtDecals", new List<int>(), true);
        InappDone = SavePrefs.Get("InappDone", false, true);
        // IsPremium is set only here, and Save writes back the value that was loaded.
        IsPremium = SavePrefs.Get("IsPremium", false, true);
        // Saved at once so the generated name and region stay the same on the next launch.
        if (newPlayer) Save();
    }

    public static void Save()
    {
        SavePrefs.Set("PlayerParams", PlayerParams, true);
        SavePrefs.Set("Technologies", Technologies, true);
        SavePrefs.Set("TanksEquipment", TanksEquipment, true);
        SavePrefs.Set("TechnologiesDelivered", TechnologiesDelivered, true);
        SavePrefs.Set("TechnologyDelivery", TechnologyDelivery, true);
        SavePrefs.Set("BoughtTanks", BoughtTanks, true);
        SavePrefs.Set("BoughtCamouflages", BoughtCamouflages, true);
        SavePrefs.Set("BoughtDecals", BoughtDecals, true);
        SavePrefs.Set("InappDone", InappDone, true);
        SavePrefs.Set("IsPremium", IsPremium, true);
    }
}
