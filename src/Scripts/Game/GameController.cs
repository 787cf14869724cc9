/*
 * Marks a fight as running from Awake until GameOver or destruction. At GameOver it records the
 * match result: kills and deaths for bot difficulty, a win when earned, and the experience gained,
 * then saves the stats.
 */
using UnityEngine;

//Ход боя: игра идёт с загрузки сцены боя до GameOver
public class GameController : MonoBehaviour
{
    public static GameController instance;

    public static bool isGame { get; private set; }

    private float _kills;
    private float _deaths;

    void Awake()
    {
        instance = this;
        isGame = true;
        // The lifetime counters are snapshotted so GameOver can take the difference; for example,
        // 40 kills now and 43 at the end give 3 for this match.
        _kills = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
        _deaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchStart);
    }

    void OnDestroy()
    {
        isGame = false;
    }

    public void GameOver(string message)
    {
        isGame = false;
        Debug.Log("GameOver " + message);
        BotDifficulty.UpdateMatchHistory((int)(PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill) - _kills),
            (int)(PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death) - _deaths));

        var player = WorldController.PlayerMachine;
        float score = DeathmatchStatistics.GetValue(player, DeathmatchStatistics.StatParamType.Score);
        // A win needs every duelist's score to be strictly below the player's, so a tie is not a
        // win; with no duelists it always counts as a win.
        if (WorldController.TankDuelistList.TrueForAll(duelist => DeathmatchStatistics.GetValue(duelist.MapActiveObject, DeathmatchStatistics.StatParamType.Score) < score))
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchWon);
        PlayerInfo.Add(PlayerInfo.Param.Experience, DeathmatchStatistics.GetValue(player, DeathmatchStatistics.StatParamType.Experience));
        PlayerStatsCounter.Save();
    }
}
