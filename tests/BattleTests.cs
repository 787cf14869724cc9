/*
 * Runs battle scenarios in-process by sending text commands such as scene, wait and click to
 * Host.Execute, then reads the resulting state through scene objects and static game controllers.
 * Each test instance points TANKS_DATA_PATH at a new data folder, sets 30 frames per second and
 * loads the Battle scene before the test body runs. Long waits raise the frame time to one second
 * and set it back afterwards. The last case runs the host as a separate run through HostRun.Run
 * and checks the text it prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using D = DeathmatchStatistics.StatParamType;
using S = PlayerStatsCounter.StatType;

// The battle, driven in-process through the host's battle scene.
public class BattleTests
{
    /// <summary>
    /// Taken from the battle loaded in the constructor; cases that reload the scene look FightUI up
    /// again instead of using this field.
    /// </summary>
    private readonly FightUI.FightUI ui;

    public BattleTests()
    {
        // A new data folder per test instance keeps saved stats and prefs from other tests out of
        // this one.
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        // Wait commands advance time in frames of this length.
        EngineLoop.FrameTime = 1f / 30f;
        HostRun.Start();
        Run("scene Battle", "wait 1");
        ui = Get<FightUI.FightUI>();
    }

    /// <summary>
    /// Passing true to FindObjectOfType includes inactive objects, so windows that start hidden,
    /// such as the pause window, can still be found.
    /// </summary>
    private static T Get<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(true); }
    private static GameObject Find(string path) { return GameObject.Find(path); }
    /// <summary>
    /// Every command must reply with an empty string; any other reply fails the test.
    /// </summary>
    private static void Run(params string[] commands) { foreach (var c in commands) Assert.Equal("", Host.Execute(c)); }

    [Fact]
    public void StartShowsPlayerHealthWeaponsTimerAndStatistics()
    {
        BotDifficulty.Init();
        float won = PlayerStatsCounter.GetStat(S.DeathMatchWon);
        // Adding 10 - won sets the win count to exactly 10 whatever it was before; the later -10
        // and +won steps bring it back to the starting value.
        PlayerStatsCounter.AddStat(S.DeathMatchWon, 10 - won);
        Run("scene Battle", "wait 1");
        var fight = Get<FightUI.FightUI>();
        Assert.Equal(StaticData.PlayerParams.Name, fight.TopPanel.Name.text);
        Assert.Equal(1f, fight.TopPanel.HealthBar.fillAmount);
        Assert.Equal(new[] { "MachingunButton", "MaingunButton", "RocketButton" },
            new[] { fight.MachinegunShot, fight.SpecialShot, fight.ActionButton }.Select(b => b.Icon.sprite.name));
        Assert.Equal(3, fight.WeaponCursorParent.GetListOf<FightUI.WeaponCursorObject>(false).Count);
        // With 10 wins the level timer starts near 180 s; after the count drops to 0 below, it
        // starts near 120 s.
        Assert.InRange(fight.TopPanel.LevelTimer.TimeLeft, 178f, 180f);
        foreach (var target in new[] { WorldController.PlayerMachine, WorldController.TankDuelistList[1].MapActiveObject })
            Assert.Equal(0f, DeathmatchStatistics.GetValue(target, DeathmatchStatistics.StatParamType.Score));
        // Invoking the tank's health event directly shows the top panel's bar simply follows the
        // value it receives.
        WorldController.PlayerMachine.GetComponent<TankController>().OnHealthChange.Invoke(0.4f);
        Assert.Equal(0.4f, fight.TopPanel.HealthBar.fillAmount);

        PlayerStatsCounter.AddStat(S.DeathMatchWon, -10);
        // The scene loads without a wait so the two weapons can be removed before the frames that
        // build the weapon buttons run.
        Run("scene Battle");
        var weapons = WorldController.PlayerMachine.GetComponent<WeaponController>().CurrentWeapons;
        weapons.Remove(Weapon.WeaponPlace.Action);
        weapons.Remove(Weapon.WeaponPlace.SpecialGun);
        Run("wait 1");
        PlayerStatsCounter.AddStat(S.DeathMatchWon, won);
        fight = Get<FightUI.FightUI>();
        Assert.InRange(fight.TopPanel.LevelTimer.TimeLeft, 118f, 120f);
        Assert.False(fight.ActionButton.gameObject.activeSelf || fight.SpecialShot.gameObject.activeSelf || fight.BinocularsButton.activeSelf);
        Assert.Equal(1, fight.WeaponCursorParent.GetListOf<FightUI.WeaponCursorObject>(false).Count);
    }

    [Fact]
    public void ShotFiresAndShowsReloadUntilShotDelayIsZero()
    {
        var weapons = WorldController.PlayerMachine.GetComponent<WeaponController>();
        float shots = PlayerStatsCounter.GetStat(S.BulletShot);
        // Three clicks raise BulletShot by two; the special gun's delay of 1.9–2 s and reload fill
        // of 0.75–0.85 show its reload still running while the machine gun shows none.
        Run("click Canvas/FightUI/SpecialShot", "click Canvas/FightUI/MachinegunShot", "wait 0.5", "click Canvas/FightUI/SpecialShot");
        Assert.Equal(shots + 2, PlayerStatsCounter.GetStat(S.BulletShot));
        Assert.InRange(weapons.ShotDelay(Weapon.WeaponPlace.SpecialGun), 1.9f, 2f);
        Assert.True(ui.SpecialShot.Reload.gameObject.activeSelf);
        Assert.InRange(ui.SpecialShot.Reload.fillAmount, 0.75f, 0.85f);
        Assert.False(ui.MachinegunShot.Reload.gameObject.activeSelf);
        // After 2.1 s more the special gun's delay has reached zero and its reload overlay is
        // hidden.
        Run("wait 2.1");
        Assert.Equal(0f, weapons.ShotDelay(Weapon.WeaponPlace.SpecialGun));
        Assert.False(ui.SpecialShot.Reload.gameObject.activeSelf);
    }

    [Fact]
    public void PauseOpensOnlyDuringTheGameWhichTheTimerEnds()
    {
        var pause = Get<FightUI.PauseWindow>();
        Run("click Canvas/FightUI/PauseButton", "wait 1");
        Assert.True(pause.gameObject.activeSelf);
        // An open pause window stops game time through a zero timeScale, and Continue restores it
        // to 1.
        Assert.Equal(0f, Time.timeScale);
        Run("click Canvas/PauseWindow/ContinueButton", "wait 1");
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        EngineLoop.FrameTime = 1f;
        // The int cast truncates, so a TimeLeft of 178.4 gives wait 175, stopping about 3 s before
        // the end while the game is still running.
        Run("wait " + (int)(ui.TopPanel.LevelTimer.TimeLeft - 3));
        Assert.True(GameController.isGame);
        Run("wait 5");
        EngineLoop.FrameTime = 1f / 30f;
        Assert.False(GameController.isGame);
        Run("click Canvas/FightUI/PauseButton", "wait 1");
        // Once the timer has ended the game, the pause button no longer opens the window.
        Assert.False(pause.gameObject.activeSelf);
    }

    [Fact]
    public void BinocularsSwapTheTopPanelForTheBinocularsPanelAndBothShowTheDamagedHealth()
    {
        Run("click Canvas/BattleEvents/Damage", "click Canvas/BattleEvents/Damage", "click Canvas/FightUI/BinocularsButton", "wait 1");
        // Two Damage events leave health at 0.5, and the binoculars panel's bar shows the same
        // value as the top panel's.
        Assert.Equal((0.5f, 0.5f), (ui.TopPanel.HealthBar.fillAmount, ui.BinocularsPanel.HealthBar.fillAmount));
        Assert.False(ui.TopPanel.gameObject.activeSelf);
        Assert.True(ui.BinocularsPanel.gameObject.activeSelf);
        Run("click Canvas/FightUI/BinocularsPanel/CloseButton", "wait 1");
        Assert.True(ui.TopPanel.gameObject.activeSelf);
        Assert.False(ui.BinocularsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void HitLightsTheEdgeOfItsSideAndFadesIt()
    {
        // Each hit direction is paired with the screen edge it should light: front with Top, back
        // with Bottom and each side with its own side.
        var sides = new[] { ("HitFront", "Top"), ("HitBack", "Bottom"), ("HitLeft", "Left"), ("HitRight", "Right") };
        foreach (var (hit, side) in sides)
        {
            Run("click Canvas/BattleEvents/" + hit, "wait 0.2");
            foreach (var (_, edge) in sides)
                Assert.Equal(edge == side, Find("Canvas/HitWarning(Clone)/" + edge).GetComponent<Image>().color.a > 0.5f);
            Run("wait 0.6");
            // 0.8 s after the hit, that edge has faded fully to zero alpha.
            Assert.Equal(0f, Find("Canvas/HitWarning(Clone)/" + side).GetComponent<Image>().color.a);
        }
    }

    [Fact]
    public void MissionMessageShowsAndHidesAfterItsTimer()
    {
        var calls = new List<string>();
        // OnShow and OnHide are static hooks, so they record calls without needing a message
        // instance.
        FightUI.MissionMessage.OnShow = () => calls.Add("show");
        FightUI.MissionMessage.OnHide = () => calls.Add("hide");
        FightUI.MissionMessage.Show("Go", "Now", 2f);
        Run("wait 1");
        Assert.Equal("Go", Find("Canvas/MissionMessage(Clone)/Message/MessageText").GetComponent<Text>().text);
        Assert.Equal(new[] { "show" }, calls);
        Run("wait 2");
        // GameObject.Find returns null for an inactive or destroyed object, so the Message child
        // is gone once the 2 s timer has run.
        Assert.Null(Find("Canvas/MissionMessage(Clone)/Message"));
        Assert.Equal(new[] { "show", "hide" }, calls);
    }

    [Fact]
    public void DestroyedTargetsCountInTheMissionPanelWhichExpandsAndFolds()
    {
        var missions = Get<WorldMissionController>();
        var panel = Get<MissionInfoPanel>();
        var progress = new List<string>();
        missions.OnMissionProgress.AddListener(t => progress.Add(t.Description));
        // Mission tracking is started for the player before any targets are destroyed.
        missions.MissionStateChange(WorldController.PlayerMachine);
        for (int i = 0; i < 4; i++) Run("click Canvas/BattleEvents/DestroyTarget");
        // Four destroyed targets move the towers mission twice and the convoy and jeeps missions
        // once each, in that order.
        Assert.Equal(new[] { "DestroyTowers", "DestroyTowers", "SaveConvoy", "DestroyJeeps" }, progress);
        var lines = panel.MissionTextParent.GetListOf<MissionInfoString>(true);
        // Each line is rendered as its text plus, when its icon is active, the sprite name and
        // colour, so headers carry no icon suffix and only the listed lines count.
        Assert.Equal(new[] { "PRIMARY TARGET", "Destroy the towers: 2/2 RedPoint RGBA(1, 0, 0, 1)", "Save the convoy: 1/1 GreenPoint RGBA(1, 1, 1, 1)",
            "SECONDARY TARGET", "Destroy the jeeps: 1/2 OrangePoint RGBA(1, 1, 1, 1)" },
            lines.GetRange(0, 5).Select(l => l.Text.text + (l.Icon.gameObject.activeSelf ? " " + l.Icon.sprite.name + " " + l.Icon.color : "")));
        Assert.False(lines[5].gameObject.activeSelf);
        // Each click toggles the panel; waiting 1.1 s lets the resize finish, so the size is
        // exactly FullSize when expanded and BaseSize when folded.
        Run("click Canvas/MissionInfoPanel", "wait 1.1");
        Assert.True(panel.MissionTextParent.gameObject.activeSelf && !panel.Icon.gameObject.activeSelf);
        Assert.Equal(panel.FullSize, ((RectTransform)panel.transform).sizeDelta);
        Run("click Canvas/MissionInfoPanel", "wait 1.1");
        Assert.True(!panel.MissionTextParent.gameObject.activeSelf && panel.Icon.gameObject.activeSelf);
        Assert.Equal(panel.BaseSize, ((RectTransform)panel.transform).sizeDelta);
    }

    [Fact]
    public void ScoreAndExperienceTapsAddToThePlayersStatisticsAndTheIndicatorShowsTheScore()
    {
        Assert.Equal("0", ui.UpperIndicatorScore.Value.text);
        Run("click Canvas/BattleEvents/Experience", "click Canvas/BattleEvents/Experience", "click Canvas/BotEvents/Score");
        // Two Experience taps give the player 50 experience and one Score tap gives 100 score,
        // which the upper indicator shows as "100".
        Assert.Equal(("100", 50f, 100f), (ui.UpperIndicatorScore.Value.text, Value(WorldController.PlayerMachine, D.Experience), Value(WorldController.PlayerMachine, D.Score)));
    }

    private static float Value(MapActiveObject target, D type) { return DeathmatchStatistics.GetValue(target, type); }

    [Fact]
    public void GameOverCountsAWinOnlyAboveEveryDuelistsScoreCreditsTheExperienceAndSavesTheStats()
    {
        float started = PlayerStatsCounter.GetStat(S.DeathMatchStart), won = PlayerStatsCounter.GetStat(S.DeathMatchWon);
        Run("click Canvas/BotEvents/Score", "click Canvas/BattleEvents/Experience");
        // Giving the second duelist the same 100 score makes a tie, which records no win, yet the
        // 25 experience from the single tap is still credited.
        DeathmatchStatistics.AddValue(WorldController.TankDuelistList[1].MapActiveObject, D.Score, 100f);
        GameController.instance.GameOver("");
        Assert.Equal((won, 25f), (PlayerStatsCounter.GetStat(S.DeathMatchWon), PlayerInfo.Get(PlayerInfo.Param.Experience)));
        Run("scene Battle", "wait 1", "click Canvas/BotEvents/Score");
        GameController.instance.GameOver("");
        // Clearing the private _initialized flag makes Init reload the counters from saved data,
        // showing the start and the win were saved rather than only held in memory.
        typeof(PlayerStatsCounter).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PlayerStatsCounter.Init();
        // started was read after the constructor's battle, so only the reloaded battle adds one
        // start.
        Assert.Equal((started + 1, won + 1), (PlayerStatsCounter.GetStat(S.DeathMatchStart), PlayerStatsCounter.GetStat(S.DeathMatchWon)));
    }

    [Fact]
    public void AWonBattlesExperienceShowsInTheHangarAndTheWinCountsAtTheNextStart()
    {
        var path = HostRun.NewDataPath();
        // A new data folder means no wins, so the battle's timer is the 120 s one; waiting 125 s
        // at one frame per second runs it to its end before the hangar is opened.
        var output = HostRun.Run("scene Battle; wait 1; click Canvas/BotEvents/Score; " + string.Concat(Enumerable.Repeat("click Canvas/BattleEvents/Experience; ", 6)) +
            "fps 1; wait 125; fps 30; scene Hangar; wait 0.8; screen; wait 3; screen", path);
        // Six Experience taps at 25 each give the 150 shown in the hangar.
        Assert.Contains("Canvas/ExperienceWindow/ExpCount \"150\"", output);
        Assert.Contains("LevelWindow(Clone)/MovingObject/RewardText \"+250\"", output);
        output = HostRun.Run("scene Battle; wait 1; click Canvas/BotEvents/Bots", path);
        // The second run on the same folder reports the earlier battle and win, and one win gives
        // a battle coef of 0.4, matching the curve in BotDifficultyTests.
        Assert.Contains("battles=1\n", output);
        Assert.Contains("win_battles=1\n", output);
        Assert.Contains("battle coef 0.4,", output);
    }
}
