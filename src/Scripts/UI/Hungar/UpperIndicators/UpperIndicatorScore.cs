/*
 * Indicator for the player's deathmatch score. Init subscribes to statistic changes, refreshes
 * only on Score updates, and seeds CurrentValue with the player machine's current score.
 */
using UnityEngine;

public class UpperIndicatorScore : HungarUpperIndicator
{
    protected override void Start()
    {
        base.Start();
    }

    public void Init()
    {
        DeathmatchStatistics.OnParamChanged.AddListener((type, value) =>
        {
            if (type == DeathmatchStatistics.StatParamType.Score)
            {
                Refresh(PlayerInfo.Param.Experience, value);
            }
        });
        CurrentValue = DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);
    }
}
