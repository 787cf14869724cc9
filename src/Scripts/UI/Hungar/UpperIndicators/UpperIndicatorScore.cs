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
            if (type == DeathmatchStatistics.StatParamType.Experience)
            {
                Refresh(PlayerInfo.Param.Experience, value);
            }
        });
        CurrentValue = DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);
    }
}
