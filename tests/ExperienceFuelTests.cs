/*
 * Checks how experience becomes levels and level windows on entering the hangar, and how fuel
 * refills over time, driving the game in-process through Host.Execute. NewPlayer gives each test a
 * fresh data folder with one parameter set. By reflection it also resets ExperienceWindow's static
 * _initialized so the first-entry work runs again in this process. It returns the LevelGained stat
 * from before the test, so the assertions compare deltas. HostRun.Start then restarts the game,
 * and the fuel test sets frame time to one second, restoring it in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dordevel;
using UnityEngine;
using Xunit;
using Stat = PlayerStatsCounter.StatType;

public class ExperienceFuelTests
{
    private const string LevelWindow = "LevelWindow(Clone)/MovingObject/";

    // Новый игрок с value у param, ангар ещё не открывался в этом процессе; возвращает счётчик полученных уровней
    private static float NewPlayer(PlayerInfo.Param param, float value)
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        PlayerInfo.Set(param, value);
        // Without this reset, a window already initialised by an earlier test in the process would
        // skip the first-entry conversion.
        typeof(ExperienceWindow).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PlayerStatsCounter.Init();
        return PlayerStatsCounter.GetStat(Stat.LevelGained);
    }

    private static string Run(string commands)
    {
        string output = "";
        foreach (var command in commands.Split("; ")) output += Host.Execute(command);
        return output;
    }

    [Fact]
    public void FirstEntryTurnsExperiencePastALevelIntoLevels()
    {
        // The asserted fills imply 100 experience from level 1 to 2 and 200 from 2 to 3. So 100 +
        // 200 + 30 ends at level 3 with 30 left, a fill of 30/300 = 0.1, with two levels gained.
        float gained = NewPlayer(PlayerInfo.Param.Experience, Constants.ExpToLevel(2) + Constants.ExpToLevel(3) + 30);
        HostRun.Start();
        var screen = Host.Execute("screen");
        Assert.Contains("Canvas/LevelBar/LevelText \"Lv. 3\"", screen);
        Assert.Contains("Canvas/LevelBar/LevelFill [image - fill 0.1]", screen);
        // Levels converted on first entry show no experience window.
        Assert.DoesNotContain("Canvas/ExperienceWindow", screen);
        Assert.Equal((3, 30f, gained + 2), (StaticData.PlayerParams.Level, PlayerInfo.Get(PlayerInfo.Param.Experience), PlayerStatsCounter.GetStat(Stat.LevelGained)));
    }

    [Fact]
    public void NewExperienceFillsTheBarAndLevelsUpThroughTheLevelWindowThenAsksRateUsOnce()
    {
        float gained = NewPlayer(PlayerInfo.Param.Experience, 0);
        HostRun.Start();
        PlayerInfo.Add(PlayerInfo.Param.Experience, 50);
        // Re-entering the hangar plays the new experience; 0.8 s catches the window while it is
        // still shown.
        var screen = Run("scene Hangar; wait 0.8; screen");
        Assert.Contains("Canvas/ExperienceWindow/HeadText \"LEVEL 1\"", screen);
        Assert.Contains("Canvas/ExperienceWindow/ExpCount \"50\"", screen);
        Assert.Contains("Canvas/ExperienceWindow/Star0 [image Experience]", screen);
        screen = Run("wait 2; screen");
        // 50 of the 100 needed for level 2 gives a fill of 0.5.
        Assert.Contains("Canvas/LevelBar/LevelFill [image - fill 0.5]", screen);
        Assert.DoesNotContain("Canvas/ExperienceWindow", screen);

        // The total becomes 700. Levels 2, 3 and 4 cost 100, 200 and 300, which leaves 100 toward
        // level 5.
        PlayerInfo.Add(PlayerInfo.Param.Experience, 50 + 200 + 300 + 100);
        screen = Run("scene Hangar; wait 3; screen");
        Assert.Contains("Canvas/LevelBar/LevelText \"Lv. 2\"", screen);
        Assert.Contains(LevelWindow + "LevelText \"2\"", screen);
        Assert.Contains(LevelWindow + "RewardText \"+250\"", screen);
        // Each close brings the next level's window. Rate-us waits until none are left.
        screen = Run("click " + LevelWindow + "CloseButton; wait 3; click " + LevelWindow + "CloseButton; wait 3; screen");
        Assert.Contains(LevelWindow + "LevelText \"4\"", screen);
        Assert.DoesNotContain("RateUsWindow", screen);
        screen = Run("click " + LevelWindow + "CloseButton; wait 3; screen");
        Assert.DoesNotContain(LevelWindow, screen);
        // 100 of the 400 needed for level 5 gives a fill of 0.25.
        Assert.Contains("Canvas/LevelBar/LevelFill [image - fill 0.25]", screen);
        Assert.Contains("Canvas/RateUsWindow/RateButton", screen);
        // Rewards for levels 2, 3 and 4 are 250, 350 and 450.
        Assert.Equal((4, 100f, gained + 3, 250f + 350 + 450), (StaticData.PlayerParams.Level, PlayerInfo.Get(PlayerInfo.Param.Experience),
            PlayerStatsCounter.GetStat(Stat.LevelGained), PlayerInfo.Get(PlayerInfo.Param.Money)));

        PlayerInfo.Add(PlayerInfo.Param.Experience, 100);
        // After rating, 200/400 shows a fill of 0.5 and the rate window does not come back.
        screen = Run("click Canvas/RateUsWindow/RateButton; scene Hangar; wait 3; screen");
        Assert.Contains("Canvas/LevelBar/LevelFill [image - fill 0.5]", screen);
        Assert.DoesNotContain("RateUsWindow", screen);
    }

    [Fact]
    public void FuelRefillsEvery600SecondsUpTo12KeepsItsTimeAcrossARestartAndStopsForPremium()
    {
        NewPlayer(PlayerInfo.Param.Fuel, 10);
        HostRun.Start();
        float frame = EngineLoop.FrameTime;
        EngineLoop.FrameTime = 1f;
        try
        {
            // Starting at 10 of 12, 599 s still shows 10/12 ≈ 0.83 and 601 s shows 11/12 ≈ 0.92.
            // The hangar reload at 901 s keeps the timer. By 1301 s the tank is 12/12, and no
            // later fill value is printed.
            var output = Run("wait 599; screen; wait 2; screen; wait 300; scene Hangar; wait 400; screen; wait 1300; click Canvas/Fuel; wait 1; screen");
            Assert.Equal("0.83 0.92", string.Join(" ", Regex.Matches(output, @"FuelFill \[image - fill ([\d.]+)\]").Select(m => m.Groups[1].Value)));
            Assert.Contains("Canvas/FuelInfoWindow/FuelText \"12/12\"", output);
            PlayerInfo.Set(PlayerInfo.Param.Fuel, 3);
            // 3 of 12 shows a fill of 0.25.
            Assert.Contains("Canvas/Fuel/FuelFill [image - fill 0.25]", Host.Execute("screen"));

            // After a restart with premium set, 700 s adds no fuel and the indicator switches to
            // PremFill.
            SavePrefs.Set("IsPremium", true, true);
            HostRun.Start();
            output = Run("wait 700; screen");
            Assert.Contains("Canvas/Fuel/PremFill", output);
            Assert.DoesNotContain("FuelFill", output);
            Assert.Equal(3f, PlayerInfo.Get(PlayerInfo.Param.Fuel));
        }
        finally
        {
            EngineLoop.FrameTime = frame;
        }
    }

    [Fact]
    public void FuelWindowOpensFromTheIndicatorWithFuelAndTimeToTheNextUnit()
    {
        NewPlayer(PlayerInfo.Param.Fuel, 7);
        HostRun.Start();
        Assert.DoesNotContain("Canvas/FuelInfoWindow", Run("wait 10; screen"));
        var output = Run("click Canvas/Fuel; wait 1; screen");
        var logged = Amplitude.Instance.Events.Last();
        // The last analytics event carries the fuel remaining when the window opened.
        Assert.Equal(("open_fuel_window", 7f), (logged.Name, logged.Properties["remain"]));
        Assert.Contains("Canvas/FuelInfoWindow/FuelText \"7/12\"", output);
        // About 10 s of the 600 s interval have passed, giving 09:50, or 09:49 depending on frame
        // timing.
        Assert.Matches("Canvas/FuelInfoWindow/TimeText \"09:(49|50)\"", output);
    }
}
