/*
 * Drives the hangar clan window against the PostgreSQL database named by TANKS_DB, either in this
 * process through Host.Execute or in a child process through HostRun.Run. xUnit builds a new
 * instance per test, so the constructor reseeds both tables before every test, and Dispose clears
 * TANKS_PLAYER_ID so the signed-in player does not carry over. NewPlayer sets the player id and a
 * fresh data folder, and Open then restarts the game and opens the window. Rows and OpenClan read
 * and navigate the list the window builds, while Sql checks the database directly after each UI
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The clan window in the hangar against TANKS_DB. Each test starts from: Iron Wolves (owner w1 Ivan, w2 Olga, w3 Petr),
// Steel Bears (w4 Anna), Red Foxes (w5 Boris); w6 Dima has no clan.
public class ClanTests : IDisposable
{
    /// <summary>
    /// Path prefixes as they appear in the screen dump; the two popups are instantiated, hence the
    /// "(Clone)" segment.
    /// </summary>
    private const string Window = "Canvas/ClanWindow/", Popup = "PopupWindow(Clone)/MovingObject/", Create = "CreateClanPopup(Clone)/MovingObject/";

    public ClanTests()
    {
        // Clan rows are (id, name, owner, score). The third player value is the number the member
        // rows show after the name, and a null clan means no membership.
        Sql("delete from players; delete from clans; insert into clans values ('clanA','Iron Wolves','w1',5000),('clanB','Steel Bears','w4',3000),('clanC','Red Foxes','w5',1000);" +
            "insert into players values ('w1','Ivan',300,'clanA'),('w2','Olga',200,'clanA'),('w3','Petr',100,'clanA'),('w4','Anna',50,'clanB'),('w5','Boris',10,'clanC'),('w6','Dima',0,null);");
    }

    public void Dispose() => Environment.SetEnvironmentVariable("TANKS_PLAYER_ID", null);

    /// <summary>
    /// Opens a fresh connection per call and returns the first column of the first row.
    /// Convert.ToString turns a null or DBNull result into "", which is how tests compare a cleared
    /// clan.
    /// </summary>
    private static string Sql(string sql)
    {
        using var connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("TANKS_DB"));
        connection.Open();
        return Convert.ToString(new NpgsqlCommand(sql, connection).ExecuteScalar());
    }

    /// <summary>
    /// The data path is set before StaticData.Load so the load reads the empty folder; the level is
    /// saved before money is set. The path is returned so a child process can reuse the same
    /// folder.
    /// </summary>
    private static string NewPlayer(string player, int level, float money)
    {
        Environment.SetEnvironmentVariable("TANKS_PLAYER_ID", player);
        string path = HostRun.NewDataPath();
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", path);
        StaticData.Load();
        StaticData.PlayerParams.Level = level;
        StaticData.Save();
        PlayerInfo.Set(PlayerInfo.Param.Money, money);
        return path;
    }

    /// <summary>
    /// The default level of 5 is the unlock level, as the level-4 test shows.
    /// </summary>
    private static string Open(string player, int level = 5, float money = 0)
    {
        NewPlayer(player, level, money);
        HostRun.Start();
        return Run("open ClanWindow; wait 1; screen");
    }

    /// <summary>
    /// Splits only on "; ", so no single command may contain that sequence. Outputs are
    /// concatenated in command order.
    /// </summary>
    private static string Run(string commands) => string.Concat(commands.Split("; ").Select(Host.Execute));

    // The texts of each row shown, " *" on the one with the selection border
    private static string[] Rows()
    {
        // Rows hidden by the search are inactive and drop out. Each row joins its Text children
        // with spaces; for example, a clan row reads "1 Iron Wolves 3/50 5000" for place, name,
        // member count and score.
        return GameObject.Find(Window + "Rows").transform.Cast<Transform>().Where(r => r.gameObject.activeSelf)
            .Select(r => string.Join(" ", r.GetComponentsInChildren<Text>().Select(t => t.text)) + (r.Cast<Transform>().Any(c => c.gameObject.name == "SelectBorder") ? " *" : "")).ToArray();
    }

    /// <summary>
    /// The click goes to the Rows/ClanRow(Clone) path, so the search text should leave only the
    /// wanted clan.
    /// </summary>
    private static string OpenClan(string search) => Run("type " + Window + "SearchField/InputField " + search + "; click " + Window + "Rows/ClanRow(Clone); wait 1; screen");

    [Fact]
    public void BelowLevelFiveOnlyTheLockMessageShows()
    {
        // Only lines under the window are kept, so the lock message must be its only element.
        var lines = Open("w1", level: 4).Split('\n').Where(l => l.StartsWith(Window));
        Assert.Equal(new[] { Window + "Message \"Clans open at level 5\"" }, lines);
    }

    [Fact]
    public void AtAStartTheFirstOpeningShowsTheMembersClanAndTheAnalyticsKnowHeIsVerified()
    {
        // A child process gives a true first start. w2 belongs to clanA, so the window opens on
        // that clan with LEAVE.
        var output = HostRun.Run("open ClanWindow; wait 1; screen", NewPlayer("w2", 5, 0));
        Assert.Contains("verified_user=True\n", output);
        Assert.Contains(Window + "ClanJoinField/Button/Text \"LEAVE\"", output);
    }

    [Fact]
    public void ClansTabShowsTheTopInPlacesNarrowsBySearchAndMarksYourClan()
    {
        Open("w6");
        // Rows are ordered by score, 5000 then 3000 then 1000. w6 has no clan, so no row carries "
        // *".
        Assert.Equal(new[] { "1 Iron Wolves 3/50 5000", "2 Steel Bears 1/50 3000", "3 Red Foxes 1/50 1000" }, Rows());
        // "BEAR" matches "Steel Bears", so the search ignores case. The row keeps place 2 from the
        // full top rather than being renumbered.
        Run("type " + Window + "SearchField/InputField BEAR");
        Assert.Equal(new[] { "2 Steel Bears 1/50 3000" }, Rows());
        Open("w2");
        // A member's window opens on their own clan, so the tab must be clicked to reach the list.
        Run("click " + Window + "ClansTab; wait 1");
        Assert.Equal(new[] { "1 Iron Wolves 3/50 5000 *", "2 Steel Bears 1/50 3000", "3 Red Foxes 1/50 1000" }, Rows());
    }

    [Fact]
    public void ARowOpensItsClanAndTheOwnerSeesKickButtonsOnTheOthers()
    {
        Assert.Contains(Window + "ClanNameField/Name \"Steel Bears\"\n" + Window + "ClanNameField/Score \"3000\"", Open("w6") + OpenClan("bear"));
        Assert.Equal(new[] { "1 Anna 50" }, Rows());
        Open("w1");
        // The owner lands on their own clan. Every row except the owner's ends with the kick
        // button's text.
        Assert.Equal(new[] { "1 Ivan 300 *", "2 Olga 200 kick", "3 Petr 100 kick" }, Rows());
    }

    [Fact]
    public void JoinMakesTheClanYoursAndAFullClanShowsThePopupWithoutJoining()
    {
        Open("w6");
        OpenClan("bear");
        var screen = Run("click " + Window + "ClanJoinField/Button; wait 1; screen");
        Assert.Equal("clanB", Sql("select clan from players where id = 'w6'"));
        Assert.Contains(Window + "ClanJoinField/Button/Text \"LEAVE\"", screen);
        Assert.Equal(new[] { "1 Anna 50", "2 Dima 0 *" }, Rows());

        // 48 filler members plus w5 make 49 in clanC, leaving one seat when the window opens.
        Sql("update players set clan = null where id = 'w6'; insert into players (id, clan) select 'wf' || g, 'clanC' from generate_series(1, 48) g");
        Open("w6");
        OpenClan("fox");
        // The 50th member is added after the window is shown, so refusing the join proves the
        // check runs against the database at click time.
        Sql("insert into players (id, clan) values ('wf49', 'clanC')");
        Assert.Contains(Popup + "Message \"The clan is full\"", Run("click " + Window + "ClanJoinField/Button; wait 1; screen"));
        Assert.Equal("", Sql("select clan from players where id = 'w6'"));
    }

    [Fact]
    public void AMemberLeavesAndTheOwnerDisbandsTheClanAfterConfirming()
    {
        Open("w2");
        Assert.Contains(Window + "SearchField", Run("click " + Window + "ClanJoinField/Button; wait 1; screen"));
        Assert.Equal("", Sql("select clan from players where id = 'w2'"));
        Open("w1");
        Assert.Contains(Popup + "Message \"If you leave, the clan will be disbanded. Continue?\"", Run("click " + Window + "ClanJoinField/Button; wait 1; screen"));
        // The clan still exists while the confirmation is pending.
        Assert.Equal("1", Sql("select count(*) from clans where id = 'clanA'"));
        Run("click " + Popup + "OkButton; wait 1");
        // Both the clan row and every member link are gone, giving "0 0".
        Assert.Equal("0 0", Sql("select (select count(*) from clans where id = 'clanA') || ' ' || count(*) from players where clan = 'clanA'"));
    }

    [Fact]
    public void TheOwnerKicksAMemberAfterConfirmingAndTheListRefreshes()
    {
        Open("w1");
        // The first kick button found belongs to w2's row, as the message shows.
        Assert.Contains(Popup + "Message \"Do you really want to kick Olga from the clan?\"", Run("click " + Window + "Rows/PlayerRow(Clone)/Button; wait 1; screen"));
        Run("click " + Popup + "OkButton; wait 1");
        Assert.Equal("", Sql("select clan from players where id = 'w2'"));
        // The refreshed list renumbers places, so Petr moves to place 2.
        Assert.Equal(new[] { "1 Ivan 300 *", "2 Petr 100 kick" }, Rows());
    }

    [Fact]
    public void CreateNeedsMoreThanFiveLettersAndTheMoneyRefusesATakenNameAndMakesYouTheOwner()
    {
        const string create = "; click " + Create + "CreateButton; wait 1; screen";
        Open("w6", money: 9999);
        // "Tiger" has five letters, which leaves the create button disabled.
        Run("click " + Window + "CreateTab; wait 1; type " + Create + "InputField Tiger");
        var button = GameObject.Find(Create + "CreateButton").GetComponent<AnimatedButton>();
        Assert.False(button.interactable);
        // Six letters enable it, but 9999 is not enough. Since 15000 later leaves 5000, the price
        // is 10000.
        Assert.Contains(Popup + "Title \"Not enough money\"", Run("type " + Create + "InputField Tigers" + create));
        Assert.True(button.interactable);
        PlayerInfo.Set(PlayerInfo.Param.Money, 15000);
        // The lowercase "iron wolves" is refused, so the name check ignores case.
        Assert.Contains(Popup + "Message \"A clan with this name already exists\"", Run("click " + Popup + "OkButton; type " + Create + "InputField iron wolves" + create));
        Run("click " + Popup + "OkButton; type " + Create + "InputField Tigers" + create);
        Assert.Equal("w6 w6", Sql("select c.owner || ' ' || p.id from clans c join players p on p.clan = c.id where c.name = 'Tigers'"));
        // 15000 - 10000 = 5000, so only the successful create took the price.
        Assert.Equal(5000f, PlayerInfo.Get(PlayerInfo.Param.Money));
    }

    [Fact]
    public void AFrameDoesNotWaitForASlowReply()
    {
        List<string[]> rows = null;
        // pg_sleep(1) holds the reply for a second; the callback stores the returned rows.
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select pg_sleep(1), 'late';", (columns, data) => rows = data, false, 2f, "slow"));
        var watch = System.Diagnostics.Stopwatch.StartNew();
        EngineLoop.Frame();
        // The frame has to return in under 500 ms without having run the callback.
        Assert.True(watch.ElapsedMilliseconds < 500 && rows == null);
        // Column 0 holds the pg_sleep result and column 1 holds 'late'.
        DataBaseManager.CompleteRequests();
        Assert.Equal("late", rows[0][1]);
    }

    [Fact]
    public void WithTheDatabaseDownOrNobodySignedInNoRequestIsSent()
    {
        const string commands = "open ClanWindow; wait 1; click " + Window + "CreateTab; wait 1; type " + Create + "InputField Tigers; click " + Create + "CreateButton; wait 1; screen";
        string db = Environment.GetEnvironmentVariable("TANKS_DB"), down;
        // Port 9 on loopback refuses connections. The finally block restores the real database for
        // later tests.
        Environment.SetEnvironmentVariable("TANKS_DB", "Host=127.0.0.1;Port=9");
        try { down = HostRun.Run(commands, NewPlayer("w6", 5, 20000)); }
        finally { Environment.SetEnvironmentVariable("TANKS_DB", db); }
        // Passing null to NewPlayer clears TANKS_PLAYER_ID, giving the signed-out run.
        foreach (var output in new[] { down, HostRun.Run(commands, NewPlayer(null, 5, 20000)) })
        {
            Assert.DoesNotContain("from sql done", output);
            Assert.Contains(Create + "InputField [input \"Tigers\"]", output);
        }
        Assert.Contains("SQL ping: Failed to connect", down);
    }
}
