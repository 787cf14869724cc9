/*
 * Covers player data: stat counters and their restore, stats saved when the game quits, tank stat
 * values, the PlayerInfo wallet, and the profile surviving restarts. The constructor gives every
 * test its own data folder through TANKS_DATA_PATH. Several tests let a child process from
 * HostRun.Run write to a shared folder, then call StaticData.Load in-process on that folder to
 * read or change what the child saved before running it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Stat = PlayerStatsCounter.StatType;

public class PlayerDataTests
{
    public PlayerDataTests()
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
    }

    private static DestroybleObject Target(DestroybleObject.Faction faction, DestroybleObject.ObjectType type)
    {
        // A bare target whose faction and type are all DestroyObject uses to classify it.
        var target = new GameObject("Target").AddComponent<DestroybleObject>();
        target.faction = faction;
        target.Type = type;
        return target;
    }

    [Fact]
    public void StatsCountKillsAndPlayerDeathsAndAFreshInitRestoresTheSavedCounts()
    {
        PlayerStatsCounter.Init();
        var changes = new List<(Stat, float)>();
        PlayerStatsCounter.OnStatChange.AddListener((type, value) => changes.Add((type, value)));
        float shots = PlayerStatsCounter.GetStat(Stat.BulletShot), kills = PlayerStatsCounter.GetStat(Stat.EnemyKill), deaths = PlayerStatsCounter.GetStat(Stat.Death);
        PlayerStatsCounter.AddStat(Stat.BulletShot, 3);
        // The listener receives the new total, not the increment.
        Assert.Equal(new[] { (Stat.BulletShot, shots + 3) }, changes);
        // Enemy targets count as kills, the friendly current player as a death, and a friendly
        // other as neither, so both counters rise by exactly one.
        PlayerStatsCounter.DestroyObject(Target(DestroybleObject.Faction.Enemy, DestroybleObject.ObjectType.Other));
        PlayerStatsCounter.DestroyObject(Target(DestroybleObject.Faction.Friend, DestroybleObject.ObjectType.CurrentPlayer));
        PlayerStatsCounter.DestroyObject(Target(DestroybleObject.Faction.Friend, DestroybleObject.ObjectType.Other));
        Assert.Equal((kills + 1, deaths + 1), (PlayerStatsCounter.GetStat(Stat.EnemyKill), PlayerStatsCounter.GetStat(Stat.Death)));

        PlayerStatsCounter.Save();
        // This shot comes after Save and is lost, so the reloaded count is shots + 3.
        PlayerStatsCounter.AddStat(Stat.BulletShot);
        // Without clearing _initialized, Init would keep the in-memory counts instead of
        // reloading.
        typeof(PlayerStatsCounter).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PlayerStatsCounter.Init();
        Assert.Equal((shots + 3, kills + 1, deaths + 1),
            (PlayerStatsCounter.GetStat(Stat.BulletShot), PlayerStatsCounter.GetStat(Stat.EnemyKill), PlayerStatsCounter.GetStat(Stat.Death)));
    }

    [Fact]
    public void AnInstallAndTheBattleStatsAreSavedWhenTheGameQuits()
    {
        var path = HostRun.NewDataPath();
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", path);
        StaticData.Load();
        StaticData.PlayerParams.Level = 2;
        StaticData.BoughtCamouflages.Add(1);
        StaticData.Save();
        const string shop = "open TankShopWindow; wait 1; open CamouflagesShopWindow; wait 1; ";
        // Two kills and one death in battle lead to kd=2 on the next start, which reads the same
        // folder.
        HostRun.Run(shop + "click Canvas/CamouflagesShopWindow/Elements/Element(Clone)/InstallButton; " +
            "scene Battle; wait 1; click Canvas/BotEvents/Kill; click Canvas/BotEvents/Kill; click Canvas/BotEvents/Death", path);
        var output = HostRun.Run(shop + "screen", path);
        Assert.Contains("Amplitude user property kd=2\n", output);
        Assert.Contains("Canvas/CamouflagesShopWindow/Elements/Element(Clone)/Selector", output);
    }

    [Fact]
    public void TankStatsAddInstalledTechnologyLevelsAndTimedBonuses()
    {
        // The assertions fix health at 110 and speed at 1.15 for these technology levels. MaxSpeed
        // is 12 scaled by that speed.
        var tank = new TankParamsManager(0, new[] { 1, 0, 9, 0, 0 });
        Assert.Equal(110f, tank.GetValue(TankStat.StatType.Health));
        Assert.Equal(1.15f, tank.GetValue(TankStat.StatType.Speed), 3);
        Assert.Equal(12f * 1.15f, tank.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed), 3);
        tank.AddBonus(TankStat.StatType.Damage, 0.5f, 2f);
        // The +0.5 bonus lasts 2 s: it still applies at 1.9 s and is gone at 2.1 s.
        EngineLoop.Run(1.9f);
        Assert.Equal(1.5f, tank.GetValue(TankStat.StatType.Damage));
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, tank.GetValue(TankStat.StatType.Damage));
    }

    [Fact]
    public void PlayerInfoStartsWithFullFuelSpendsPricesAndReportsChanges()
    {
        var changes = new List<(PlayerInfo.Param, float)>();
        PlayerInfo.OnParamChanged.AddListener((type, value) => changes.Add((type, value)));
        // A fresh folder starts with 12 fuel and no money.
        Assert.Equal((12f, 0f), (PlayerInfo.Get(PlayerInfo.Param.Fuel), PlayerInfo.Get(PlayerInfo.Param.Money)));
        PlayerInfo.Add(PlayerInfo.Param.Money, 100);
        var price = new Price { Type = PlayerInfo.Param.Money, Value = 60 };
        Assert.True(PlayerInfo.Check(price));
        // Adding the negated price spends it: 100 - 60 = 40, which is below 60, so the next Check
        // fails.
        PlayerInfo.Add(-price);
        Assert.False(PlayerInfo.Check(price));
        // Only the two Add calls raise change events.
        Assert.Equal(new[] { (PlayerInfo.Param.Money, 100f), (PlayerInfo.Param.Money, 40f) }, changes);
        Assert.Equal("PremiumMoney", PlayerInfo.ParamIcon[PlayerInfo.Param.PremiumMoney].name);
    }

    private static (string name, string rest, DateTime time) Started(string output)
    {
        // Reads the start line "Player <name>, <rest>, time <UTC timestamp ending in Z>".
        var m = Regex.Match(output, @"Player (\w+), (.*), time (.*Z)");
        return (m.Groups[1].Value, m.Groups[2].Value, DateTime.Parse(m.Groups[3].Value).ToUniversalTime());
    }

    [Fact]
    public void ProfileSecureValuesAndTimeSurviveARestart()
    {
        var path = HostRun.NewDataPath();
        var first = Started(HostRun.Run("wait 60", path));
        Assert.Equal("level 1, tank 0, money 0", first.rest);

        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", path);
        StaticData.Load();
        Assert.Equal(first.name, StaticData.PlayerParams.Name);
        StaticData.PlayerParams.Level = 7;
        StaticData.PlayerParams.TankID = 3;
        StaticData.Technologies[3] = new[] { 2, 0, 0, 1, 0 };
        StaticData.TanksEquipment[3] = new[] { 0, 0, 0 };
        StaticData.TechnologyDelivery = new ValueTriple<int, long, int>(1, 42L, 3);
        StaticData.Save();
        // Money goes through PlayerInfo, separately from the StaticData save above.
        PlayerInfo.Set(PlayerInfo.Param.Money, 1234);

        var second = Started(HostRun.Run("wait 30", path));
        Assert.Equal((first.name, "level 7, tank 3, money 1234"), (second.name, second.rest));
        // The second start's time is about 60 s after the first, matching the first run's wait.
        // The next range checks the 30 s wait the same way.
        Assert.InRange((second.time - first.time).TotalSeconds, 57, 61);
        Assert.InRange((Started(HostRun.Run("", path)).time - second.time).TotalSeconds, 27, 31);
        var file = File.ReadAllText(Path.Combine(path, "playerprefs.json"));
        // Neither the player name nor the word Money appears in the prefs file.
        Assert.DoesNotContain(first.name, file);
        Assert.DoesNotContain("Money", file);

        StaticData.Load();
        Assert.Equal(new[] { 2, 0, 0, 1, 0 }, StaticData.Technologies[3]);
        Assert.Equal((1, 42L, 3), (StaticData.TechnologyDelivery.Key, StaticData.TechnologyDelivery.Value, StaticData.TechnologyDelivery.SecondValue));
    }
}
