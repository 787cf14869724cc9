// The battle's bot difficulty: BotEvents buttons for the calls of the battle scripts that are not in the sources
// (the player scores 100, kills a duelist, dies) and Bots, which logs each duelist's difficulty, health and damage,
// and the player's kill/death and battle coefficient.
using UnityEngine;

public static partial class BattleScene
{
    static partial void BuildBattleBots(Transform canvas)
    {
        var events = Ui.Object("BotEvents", canvas).transform;
        Ui.Button("Score", events, null, () => DeathmatchStatistics.AddValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score, 100f));
        Ui.Button("Kill", events, null, () => PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchKill));
        Ui.Button("Death", events, null, () => PlayerStatsCounter.DestroyObject(WorldController.PlayerMachine));
        Ui.Button("Bots", events, null, () =>
        {
            foreach (var duelist in WorldController.TankDuelistList)
            {
                var bot = duelist.Difficulty;
                Debug.Log(duelist.MapActiveObject.name + ": difficulty " + bot.Difficulty.ToString("0.###") + ", strenght " + bot.Strenght.ToString("0.#") +
                          ", " + bot.BehaviorType + (bot.Alpha ? ", alpha" : "") + ", health " + BotDifficulty.GetHealth(bot.Difficulty).ToString("0.###") +
                          ", damage " + BotDifficulty.GetDamage(bot.Difficulty).ToString("0.###") + ", duelist value " + BotDifficulty.GetDuelistDufficultyValue(bot.Difficulty).ToString("0.###"));
            }
            Debug.Log("Score per second " + DeathmatchStatistics.GetScoreToSecond().ToString("0.##") + ", kill/death " + BotDifficulty.GetKillToDeath() +
                      ", class strenght " + BotDifficulty.GetBaseStrenght() + ", difficulty " + BotDifficulty.GetBaseDifficulty() +
                      ", battle coef " + BotDifficulty.GetBattleCoef() + ", starter battle " + BotDifficulty.IsStarterBattle());
        });
    }
}
