/*
 * Each test builds a fresh saved player in a new data folder, clears the static one-time flags of
 * the stats counter, the experience window and Amplitude by reflection, and only then starts the
 * hangar through HostRun, so that startup sends properties from that player. The dictionary
 * returned by NewPlayer is read again after later changes, so the tests follow what Amplitude
 * updates. The social button test switches the system language through TANKS_LANGUAGE and reads
 * the console to see which address the engine was asked to open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Param = PlayerInfo.Param;
using Stat = PlayerStatsCounter.StatType;

// Amplitude user properties and the social group button, driven in-process through the host's hangar scene.
public class AnalyticsTests
{
    /// <summary>
    /// Writes a private static field so one-time setup runs again in the next test; a wrong field
    /// name makes GetField return null and the call throw.
    /// </summary>
    private static void Reset(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    // A saved new player at that level and experience, with no stats yet; Amplitude starts empty; then the hangar starts.
    private static IReadOnlyDictionary<string, object> NewPlayer(int level, float experience, params int[] boughtTanks)
    {
        // A new folder gives empty PlayerPrefs and saves, since PlayerPrefs reloads whenever the
        // data path changes.
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        StaticData.Load();
        StaticData.PlayerParams.Level = level;
        if (boughtTanks.Length > 0) StaticData.BoughtTanks = boughtTanks.ToList();
        StaticData.Save();
        PlayerInfo.Set(Param.Experience, experience);
        Reset(typeof(PlayerStatsCounter), "_initialized", false);
        Reset(typeof(ExperienceWindow), "_initialized", false);
        PlayerStatsCounter.Init();
        Reset(typeof(Amplitude), "_instance", null);
        // Clearing _instance makes Instance build a new Amplitude, so properties sent by earlier
        // tests are gone.
        return Amplitude.Instance.UserProperties;
    }

    [Fact]
    public void SetParamsSendsThePlayersStateThenFollowsMoneyCrystalsFuelAndExperience()
    {
        var sent = NewPlayer(3, 50, 0, 4, 5, 3);
        PlayerInfo.Set(Param.Money, 5000);
        PlayerStatsCounter.AddStat(Stat.DeathMatchKill, 5);
        PlayerStatsCounter.AddStat(Stat.BulletShot, 4);
        PlayerStatsCounter.AddStat(Stat.BulletHit, 3);
        HostRun.Start();
        Assert.Equal(21, sent.Count);
        var expected = new Dictionary<string, object> { ["name"] = StaticData.PlayerParams.Name, ["level"] = 3, ["tank_level"] = "2.1",
            ["kd"] = 5f, ["accuracy"] = 0.75f, ["experience"] = 350f, ["rank"] = "Corporal", ["money"] = 5000f, ["crystals"] = 0f,
            ["fuel"] = 12f, ["league_level"] = 0, ["league_place"] = -1, ["verified_user"] = false };
        Assert.Equal(expected, expected.Keys.ToDictionary(k => k, k => sent[k]));

        PlayerInfo.Add(Param.Money, -1000);
        PlayerInfo.Add(Param.PremiumMoney, 7);
        PlayerInfo.Set(Param.Fuel, 4);
        PlayerInfo.Add(Param.Experience, 20);
        // Worked numbers: money 5000 - 1000 = 4000, crystals 0 + 7 = 7, fuel set to 4, experience
        // 350 + 20 = 370, each read back from the same dictionary.
        Assert.Equal((4000f, 7f, 4f, 370f), (sent["money"], sent["crystals"], sent["fuel"], sent["experience"]));
    }

    [Fact]
    public void RefreshLevelFollowsALevelUpAndRefreshNameAndLeagueSendTheNewValues()
    {
        var sent = NewPlayer(4, 450);
        HostRun.Start();
        // A level-4 player with 450 experience is sent as level 5 and Sergeant, so startup applies
        // a level-up, and experience is sent as AllExpToLevel(4) plus the 450 saved.
        Assert.Equal((5, "Sergeant", Constants.AllExpToLevel(4) + 450f), (sent["level"], sent["rank"], sent["experience"]));

        StaticData.PlayerParams.Name = "Ivan";
        StaticData.PlayerParams.Region = "ru";
        StaticData.PlayerParams.League = 2;
        PlayerPrefs.SetInt("LastCheckedLeaguePlace", 7);
        AmplitudeParams.RefreshName();
        AmplitudeParams.RefreshLeague();
        Assert.Equal(("Ivan", "ru", 2, 7), (sent["name"], sent["country"], sent["league_level"], sent["league_place"]));
    }

    [Theory]
    [InlineData("Russian", "VK", "vk", "https://vk.com/example_group")]
    [InlineData("German", "Facebook", "fb", "https://www.facebook.com/ExampleGroup")]
    public void SocialButtonShowsAndOpensTheGroupOfTheLanguageAndLogsSocialOpen(string language, string icon, string group, string url)
    {
        // The engine's OpenURL only writes a console line, so the console is captured to check the
        // opened address.
        var console = Console.Out;
        var log = new StringWriter();
        Environment.SetEnvironmentVariable("TANKS_LANGUAGE", language);
        try
        {
            NewPlayer(2, 0);
            HostRun.Start();
            Console.SetOut(log);
            Assert.Equal("", Host.Execute("click Canvas/VKButton"));
            Assert.Equal(icon, GameObject.Find("Canvas/VKButton/Icon").GetComponent<Image>().sprite.name);
            var logged = Amplitude.Instance.Events.Last();
            var expected = new Dictionary<string, object> { ["battle_count"] = PlayerStatsCounter.GetStat(Stat.DeathMatchStart), ["level"] = 2,
                ["name"] = StaticData.PlayerParams.Name, ["country"] = StaticData.PlayerParams.Region, ["group"] = group };
            Assert.Equal("social_open", logged.Name);
            Assert.Equal(expected, logged.Properties.ToDictionary(p => p.Key, p => p.Value));
            Assert.Contains("Application.OpenURL: " + url, log.ToString());
        }
        finally
        {
            Console.SetOut(console);
            // Clearing the setting makes systemLanguage fall back to English for the tests that
            // follow.
            Environment.SetEnvironmentVariable("TANKS_LANGUAGE", null);
        }
    }
}
