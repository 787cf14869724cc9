/*
 * Tests BotDifficulty in-process: Restart clears its static fields through reflection so Init
 * reads saved state again, as at a fresh game start, and Battle saves chosen coefficients in the
 * same encrypted form the game uses before loading a battle and returning the duelists' difficulty
 * settings. Match history is fed straight through UpdateMatchHistory. The last case starts the
 * host program as a child process with its sheet addresses mapped to a local HttpListener, runs it
 * twice on the same data folder and checks what it cached and printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Dordevel;
using UnityEngine;
using Xunit;
using B = BotStrenght.BotBehaviorType;
using S = PlayerStatsCounter.StatType;

// Bot difficulty through the host's battle (in-process); the published sheets through the host program.
public class BotDifficultyTests
{
    public BotDifficultyTests()
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        HostRun.Start();
        Restart();
    }

    // A new start of the game: BotDifficulty reads its saved state again.
    static void Restart()
    {
        // initialized is set to false and the three cached fields to null, so Init cannot reuse
        // anything loaded earlier.
        foreach (var name in new[] { "initialized", "calcCoefs", "firstBattleChance", "nextBattleChance" })
            typeof(BotDifficulty).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, name == "initialized" ? (object)false : null);
        BotDifficulty.Init();
    }

    static void Run(params string[] commands) { foreach (var c in commands) Assert.Equal("", Host.Execute(c)); }

    /// <summary>
    /// Records count identical matches, five by default.
    /// </summary>
    static void History(int kills, int deaths, int count = 5) { for (int i = 0; i < count; i++) BotDifficulty.UpdateMatchHistory(kills, deaths); }

    /// <summary>
    /// Reverses the save pipeline of Battle: hex to bytes, Rijndael decryption, then
    /// deserialisation.
    /// </summary>
    static T Decrypt<T>(string hex) { return SavePrefs.DeserializeFromBytes<T>(SavePrefs.DecryptByRijndael(SavePrefs.ConvertFromHex(hex))); }

    // A battle after a start with these coefficients saved for the player's tank class
    static BotDifficultyParams[] Battle(float difficulty, float strenght)
    {
        // The strength key carries the player's tank class, so class 0 is stored as "Strenght0",
        // the key read back in the persistence case.
        var coefs = new Dictionary<string, float> { { "Difficulty", difficulty }, { "Strenght" + TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class, strenght } };
        PlayerPrefs.SetString(SavePrefs.SHA1("BotDiffculityCalcCoefs"), SavePrefs.ConvertToHex(SavePrefs.EncryptByRijndael(SavePrefs.SerializeToBytes(coefs))));
        Restart();
        Run("scene Battle", "wait 1");
        // OrderBy puts false before true, so index 0 is the normal duelist and index 1 the alpha.
        return WorldController.TankDuelistList.Select(d => d.Difficulty).OrderBy(b => b.Alpha).ToArray();
    }

    [Fact]
    public void DuelistsGetAlphaBehaviourStrenghtAndADifficultyThatFollowsTheScore()
    {
        History(0, 1);
        var bots = Battle(0.5f, 20f);
        Assert.Equal(new[] { false, true }, bots.Select(b => b.Alpha));
        Assert.Equal(new[] { B.Normal, B.Agressive }, bots.Select(b => b.BehaviorType));
        // The alpha's difficulty is 0.15 above the saved 0.5.
        Assert.Equal(0.65f, bots[1].Difficulty, 4);
        // Worked example: with a battle coef of 0.3 the centre is 20 + (0.3 - 0.5) * 10 = 18, so
        // the normal duelist falls in 13–20.5 and the alpha in 23–30.5.
        float strenght = 20f + (BotDifficulty.GetBattleCoef() - 0.5f) * 10f;
        Assert.InRange(bots[0].Strenght, strenght - 5f, strenght + 2.5f);
        Assert.InRange(bots[1].Strenght, strenght + 5f, strenght + 12.5f);

        // After the player scores, the normal duelist's difficulty stays at 0.5 for 3.5 s, then
        // rises within the next second while the alpha keeps its 0.15 lead.
        Run("click Canvas/BotEvents/Score", "wait 3.5");
        Assert.Equal(0.5f, bots[0].Difficulty, 4);
        Run("wait 1");
        Assert.InRange(bots[0].Difficulty, 0.505f, 0.6f);
        Assert.Equal(bots[0].Difficulty + 0.15f, bots[1].Difficulty, 4);

        History(3, 1);
        // A winning history of three kills per death makes both duelists aggressive.
        Assert.All(Battle(0.5f, 20f), b => Assert.Equal(B.Agressive, b.BehaviorType));
    }

    [Fact]
    public void MatchHistoryAndCoefficientsAreKeptAndTheDifficultyMovesTheClassStrenght()
    {
        History(0, 0);
        Run("scene Battle", "wait 1", "click Canvas/BotEvents/Death", "click Canvas/BotEvents/Death");
        PlayerStatsCounter.AddStat(S.DeathMatchKill, 4);
        EngineLoop.FrameTime = 1f;
        // One-second frames let 181 s pass quickly, which is enough to end the battle so its kills
        // and deaths enter the history.
        Run("wait 181");
        EngineLoop.FrameTime = 1f / 30f;
        Assert.Equal(0.4f, BotDifficulty.GetKillToDeath(), 4);
        // After a history of 0.4, one match of 30 kills to 1 death reads as 5, and five 1-to-1
        // matches bring it to 1.
        History(30, 1, 1);
        Assert.Equal(5f, BotDifficulty.GetKillToDeath());
        History(1, 1);
        Assert.Equal(1f, BotDifficulty.GetKillToDeath());

        Battle(0.1f, 20f);
        // A saved difficulty of 0.1 lowers the class strength from 20 to 19.35 and raises the base
        // difficulty to 0.2, and the new strength is written back under Strenght0.
        Assert.Equal(19.35f, BotDifficulty.GetBaseStrenght(), 4);
        Assert.Equal(0.2f, BotDifficulty.GetBaseDifficulty());
        Assert.Equal(BotDifficulty.GetBaseStrenght(), Decrypt<Dictionary<string, float>>(PlayerPrefs.GetString(SavePrefs.SHA1("BotDiffculityCalcCoefs")))["Strenght0"]);
        // After a restart the adjusted strength and the match history are both read back from
        // saved state.
        Restart();
        Assert.Equal(19.35f, BotDifficulty.GetBaseStrenght(), 4);
        Assert.Equal(1f, BotDifficulty.GetKillToDeath());
        Battle(0.9f, 20f);
        // A saved difficulty of 0.9 raises the strength to 21 and lowers the base difficulty to
        // 0.8.
        Assert.Equal(21f, BotDifficulty.GetBaseStrenght(), 4);
        Assert.Equal(0.8f, BotDifficulty.GetBaseDifficulty());
        Battle(0.5f, 80f);
        // A saved strength of 80 comes back as 35, the value CatalogTests expects from
        // GetMaxTankStrenght(0).
        Assert.Equal(35f, BotDifficulty.GetBaseStrenght());
        StaticData.PlayerParams.TankID = 2;
        StaticData.Technologies[2] = new int[5];
        // With tank 2 and its technologies set to five zero levels, a saved strength of 5 comes
        // back as 25.
        Battle(0.5f, 5f);
        Assert.Equal(25f, BotDifficulty.GetBaseStrenght());
    }

    [Fact]
    public void HealthDamageAndBattleCoefFollowTheirCurves()
    {
        Assert.Equal(1f, BotDifficulty.GetHealth(0.5f), 4);
        Assert.Equal(0.85f, BotDifficulty.GetDamage(0.25f), 4);
        Assert.Equal((1.1f, 1.1f), (BotDifficulty.GetHealth(1f), BotDifficulty.GetDamage(1f)));
        // The expected value works out to (0.8 - 0.175) / 0.9 ≈ 0.694.
        Assert.Equal((0.8f - 0.175f) / 0.9f, BotDifficulty.GetDuelistDufficultyValue(0.5f), 4);

        float won = PlayerStatsCounter.GetStat(S.DeathMatchWon), started = PlayerStatsCounter.GetStat(S.DeathMatchStart);
        var coefs = new List<float>();
        // Each step sets the win count to w by adding the difference, records the coef, then
        // counts a start, so later steps also see more starts: 0, 1 and 2 wins give 0.3, 0.4 and
        // 0.5, and five wins end the starter battles.
        foreach (int w in new[] { 0, 1, 2, 5, 5, 5, 5, 5 })
        {
            PlayerStatsCounter.AddStat(S.DeathMatchWon, w - PlayerStatsCounter.GetStat(S.DeathMatchWon));
            coefs.Add(BotDifficulty.GetBattleCoef());
            Assert.Equal(w < 5, BotDifficulty.IsStarterBattle());
            PlayerStatsCounter.AddStat(S.DeathMatchStart);
        }
        // The loop ends with 5 wins, so adding won - 5 restores the count; starts are set back the
        // same way.
        PlayerStatsCounter.AddStat(S.DeathMatchWon, won - 5f);
        PlayerStatsCounter.AddStat(S.DeathMatchStart, started - PlayerStatsCounter.GetStat(S.DeathMatchStart));
        Assert.Equal(new[] { 0.3f, 0.4f, 0.5f, 0.35f, 0.5f, 0.5f, 0.65f, 0.35f }, coefs);
    }

    [Fact]
    public void BotStrenghtValueStaysInTheRangeOfItsDifficulty()
    {
        var strenght = new BotStrenght { Min = 10f, Max = 50f, DifficultyCoef = 0.5f, AdditionValue = 5f };
        // GetValue varies between calls, so fifty samples are checked: at difficulty 0 values lie
        // in 15–30 and at 1 in 15–55, where 15 is Min plus AdditionValue and 55 is Max plus
        // AdditionValue.
        Assert.All(new int[50], _ => { Assert.InRange(strenght.GetValue(0f), 15f, 30f); Assert.InRange(strenght.GetValue(1f), 15f, 55f); });
    }

    [Fact]
    public void NewerSheetsReplaceAndAreCachedEncryptedOlderOrMissingOnesKeepTheValues()
    {
        // Numbers use a comma as the decimal separator, so they parse only under the comma locale
        // Program sets.
        var sheets = new Dictionary<string, string>
        {
            { "YOUR_SPREADSHEET_ID", "DiffAlpha\t0,3\n" },
            { "TANK_PARAMS_SHEET_ID", "version\t1,5\nname\tHornet\nstrenght\t12,5\nпрочность, ед\t150\nname\tTiger\nпрочность, ед\t500\n" },
            { "TECHNOLOGIES_SHEET_ID", "version\t2\nclass\t0\nцена\t111,5\t222\n" }
        };
        var server = new HttpListener();
        // A random port between 20000 and 60000 makes a clash with a port already in use less
        // likely.
        int port = new System.Random().Next(20000, 60000);
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        var data = HostRun.NewDataPath();
        for (int run = 0; run < 2; run++)
        {
            var screen = Program(server, port, sheets, data);
            var prefs = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(data, "playerprefs.json")));
            // Reads an encrypted cache entry stored under the SHA1 of its key; the version entries
            // are read as plain strings instead.
            T Cached<T>(string key) { return Decrypt<T>(prefs[SavePrefs.SHA1(key)].GetString()); }
            Assert.Equal(0.3f, Cached<Dictionary<string, float>>("BotDiffculityCalcCoefs")["DiffAlpha"]);
            // "12,5" is cached as 12.5 while the version keeps its text form "1,5".
            Assert.Equal((12.5f, "1,5"), (Cached<TankParams[]>("TankParamsListTankParams")[0].Strenght, prefs["TankParamsListVersion"].GetString()));
            Assert.Equal((111, "2"), (Cached<Technology[]>("TechnologiesList")[0].TankClass[0].Levels[0].Price, prefs["TechnologiesListVersion"].GetString()));
            Assert.Contains("TechnoWindow/List/Techno0/Value \"300\"", screen);
            Assert.Contains("TechnoWindow/TechnoList/Element0/Icon [image ArmorBig]", screen);
            // For the second run the coefficients sheet is dropped (answered with 404), the tank
            // sheet gets a lower version and the technologies sheet no version, so the same
            // assertions prove the first run's cached values are kept.
            sheets.Remove("YOUR_SPREADSHEET_ID");
            sheets["TANK_PARAMS_SHEET_ID"] = "version\t1\nname\tHornet\nstrenght\t99\nпрочность, ед\t500\n";
            sheets["TECHNOLOGIES_SHEET_ID"] = "class\t0\nцена\t9\n";
        }
        server.Close();
    }

    // The host program on a device whose decimal separator is a comma: its three sheet requests are answered before its next frames run.
    static string Program(HttpListener server, int port, Dictionary<string, string> sheets, string data)
    {
        // stdin and stdout are redirected so commands can be written to the program and its screen
        // text read back.
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.Environment["TANKS_DATA_PATH"] = data;
        info.Environment["LC_ALL"] = "ru_RU.UTF-8";
        // The map rewrites the sheet address prefix to the local listener and sends the other host
        // to port 9 on the loopback address.
        info.Environment["TANKS_URL_MAP"] = "https://docs.google.com/spreadsheets/d/e/=http://127.0.0.1:" + port + "/;http://api.dordevel.org/=http://127.0.0.1:9/";
        using var process = Process.Start(info);
        process.StandardInput.WriteLine("click Canvas/DownloadRemoteParams");
        process.StandardInput.Flush();
        // Exactly three requests are answered, each within a 30 s limit, or the test fails.
        for (int i = 0; i < 3; i++)
        {
            var context = server.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(30)).Result;
            // Segments[1] is the first path segment, e.g. "/TANK_PARAMS_SHEET_ID/" gives
            // "TANK_PARAMS_SHEET_ID/", and the trim removes its slash; unknown ids get 404.
            if (sheets.TryGetValue(context.Request.Url.Segments[1].TrimEnd('/'), out var text))
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
        Thread.Sleep(500);
        process.StandardInput.Write("wait 1\nopen TechnoWindow\nclick Canvas/TechnoSteps/List\nwait 1\nscreen\nquit\n");
        // Closing stdin ends the command stream after quit.
        process.StandardInput.Close();
        // Output is read to its end before WaitForExit, so a full output pipe cannot leave the
        // child blocked while the test waits for it to exit.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
