/*
 * Pushes player profile, progress, stats and currency values to Amplitude as user properties.
 * SetParams sends the full set and, on its first call, subscribes a listener to
 * PlayerInfo.OnParamChanged so later money, crystal, fuel and experience changes are forwarded as
 * they happen. The Refresh methods resend only name and region, league, or level and rank.
 * Experience is reported as a total: the amount needed to reach the current level plus progress
 * within it.
 */
using UnityEngine;
using Dordevel;

public static class AmplitudeParams
{
    /// <summary>
    /// Guards the subscription so repeated SetParams calls add the listener only once.
    /// </summary>
    static bool initialized = false;

    private static void Init()
    {
        if (initialized)
            return;

        PlayerInfo.OnParamChanged.AddListener(onParamChanged);

        initialized = true;
    }

    /// <summary>
    /// Reads the current value through PlayerInfo.Get rather than using the passed value; other
    /// parameter kinds are ignored.
    /// </summary>
    private static UnityEngine.Events.UnityAction<PlayerInfo.Param, float> onParamChanged = delegate(PlayerInfo.Param type, float value)
    {
        switch (type)
        {
            case PlayerInfo.Param.Money:
            {
                Amplitude.Instance.setUserProperty("money", PlayerInfo.Get(type));
            }break;
            case PlayerInfo.Param.PremiumMoney:
            {
                Amplitude.Instance.setUserProperty("crystals", PlayerInfo.Get(type));
            } break;
            case PlayerInfo.Param.Fuel:
            {
                Amplitude.Instance.setUserProperty("fuel", PlayerInfo.Get(type));
            } break;
            case PlayerInfo.Param.Experience:
            {
                Amplitude.Instance.setUserProperty("experience", Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(type));
            } break;
        }
    };

    public static void SetParams()
    {
        Init();
        Amplitude.Instance.setUserProperty("name", StaticData.PlayerParams.Name);
        Amplitude.Instance.setUserProperty("country", StaticData.PlayerParams.Region);
        Amplitude.Instance.setUserProperty("level", StaticData.PlayerParams.Level);

        // Finds the highest owned tank by class, then by IdInClass; owned tanks 2.1, 2.3 and 1.5
        // give "2.3". With no bought tanks it reports "0.0".
        int maxClass = 0;
        int maxClassTank = 0;
        for (int i = 0; i < StaticData.BoughtTanks.Count; i++)
        {
            var t = TankParamsList.GetTank(StaticData.BoughtTanks[i]);
            if (t.Class > maxClass)
            {
                maxClass = t.Class;
                maxClassTank = t.IdInClass;
            }
            else if (t.Class == maxClass && maxClassTank < t.IdInClass)
            {
                maxClassTank = t.IdInClass;
            }
        }

        Amplitude.Instance.setUserProperty("tank_level", maxClass + "." + maxClassTank);

        Amplitude.Instance.setUserProperty("premium_active", StaticData.IsPremium);

        var deathCount = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        // A death count of zero is replaced by 1 so the division is defined; accuracy below uses
        // the same guard for shots.
        Amplitude.Instance.setUserProperty("kd", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill) / (deathCount > 0 ? deathCount : 1));

        var bulletShot = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
        Amplitude.Instance.setUserProperty("accuracy", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / (bulletShot > 0 ? bulletShot : 1));

        Amplitude.Instance.setUserProperty("experience", Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience));
        Amplitude.Instance.setUserProperty("rank", RankList.GetRankInfo(StaticData.PlayerParams.Level).Name);

        Amplitude.Instance.setUserProperty("battles", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));
        Amplitude.Instance.setUserProperty("win_battles", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));

        Amplitude.Instance.setUserProperty("money", PlayerInfo.Get(PlayerInfo.Param.Money));
        Amplitude.Instance.setUserProperty("crystals", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Amplitude.Instance.setUserProperty("fuel", PlayerInfo.Get(PlayerInfo.Param.Fuel));

        Amplitude.Instance.setUserProperty("inapp_done", StaticData.InappDone);

        Amplitude.Instance.setUserProperty("league_level", StaticData.PlayerParams.League);
        // -1 is sent when no league place has been stored.
        Amplitude.Instance.setUserProperty("league_place", PlayerPrefs.GetInt("LastCheckedLeaguePlace", -1));

        Amplitude.Instance.setUserProperty("root_device", RootChecker.IsRootedDevice());
        Amplitude.Instance.setUserProperty("verified_user", DataBasePing.IsVerifiedUser);

        // Records which versions of the technology and tank parameter data are in use.
        Amplitude.Instance.setUserProperty("technologies_version", TechnologiesList.Instance.Version);
        Amplitude.Instance.setUserProperty("tankParams_version", TankParamsList.Instant.Version);
    }

    /// <summary>
    /// Does not subscribe the change listener; only SetParams does that.
    /// </summary>
    public static void RefreshName()
    {
        Amplitude.Instance.setUserProperty("name", StaticData.PlayerParams.Name);
        Amplitude.Instance.setUserProperty("country", StaticData.PlayerParams.Region);
    }

    public static void RefreshLeague()
    {
        Amplitude.Instance.setUserProperty("league_level", StaticData.PlayerParams.League);
        Amplitude.Instance.setUserProperty("league_place", PlayerPrefs.GetInt("LastCheckedLeaguePlace", -1));
    }

    /// <summary>
    /// Rank name is looked up from the level, so both are resent together.
    /// </summary>
    public static void RefreshLevel()
    {
        Amplitude.Instance.setUserProperty("level", StaticData.PlayerParams.Level);
        Amplitude.Instance.setUserProperty("rank", RankList.GetRankInfo(StaticData.PlayerParams.Level).Name);
    }
}
