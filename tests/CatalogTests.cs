/*
 * Checks the static catalogs through their lookup methods: ranks, leagues and rewards, flags and
 * generated names, tanks, technologies, weapons, camouflages and decals, and requirement checks
 * with their text in English and Russian.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogTests
{
    [Fact]
    public void RanksLeaguesAndLevelUpRewards()
    {
        // Rank lookup by level returns the rank reached at that level, so 3 and 4 both give
        // Corporal and 99 gives the top rank, Marshal.
        Assert.Equal(("Private", "Corporal", "Corporal", "Marshal"),
            (RankList.GetRankInfo(2).Name, RankList.GetRankInfo(3).Name, RankList.GetRankInfo(4).Name, RankList.GetRankInfo(99).Name));
        Assert.Equal("Corporal", RankList.GetRankInfoOnLevel(3).Name);
        // GetRankInfoOnLevel matches only the level where a rank starts, so level 4 gives null.
        Assert.Null(RankList.GetRankInfoOnLevel(4));
        Assert.Equal((5, "Gold"), (LeagueList.GetLeagueCount(), LeagueList.GetLeague(2).Name));
        Assert.Equal("Money 2000, PremiumMoney 10", string.Join(", ", LeagueList.GetRewards(1, 0).Select(p => p.Type + " " + p.Value)));
        // Level 2 rewards 250 money and no crystals, while level 10 rewards 10 crystals and no
        // money.
        Assert.Equal((250, 0), (LevelUpRewardsList.GetReward(2).Money, LevelUpRewardsList.GetReward(2).Crystals));
        Assert.Equal((0, 10), (LevelUpRewardsList.GetReward(10).Money, LevelUpRewardsList.GetReward(10).Crystals));
    }

    [Fact]
    public void CountryFlagsAndGeneratedNames()
    {
        // Flag codes are looked up in lower case, e.g. "aicontrol" finds the flag named
        // "aiControlFlag"; an unknown code gives null.
        Assert.Equal(("ru", "aiControlFlag"), (CountryFlagsList.GetFlag("ru").name, CountryFlagsList.GetFlag("aicontrol").name));
        Assert.Null(CountryFlagsList.GetFlag("xx"));
        Assert.Equal(15, CountryFlagsList.GetAllFlags().Length);
        Assert.Equal(("Germany", "Германия"), (CountryFlagsList.GetFlagInfo("de").EnName, CountryFlagsList.GetFlagInfo("de").RuName));
        // A language without its own flag, such as Thai, falls back to "us".
        Assert.Equal(("de", "us"), (CountryFlagsList.GetCountryByLang(SystemLanguage.German), CountryFlagsList.GetCountryByLang(SystemLanguage.Thai)));
        // A name is two capitalised words followed by a two-digit number or a year from 1900 to
        // 2019.
        Assert.Matches(@"^[A-Z][a-z]+[A-Z][a-z]+(\d\d|19\d\d|20[01]\d)$", NameGenerator.GetName());
    }

    [Fact]
    public void TanksTechnologiesWeaponsCamouflagesAndDecals()
    {
        // An unknown tank id such as 99 falls back to Hornet.
        Assert.Equal(("Panther", "Hornet"), (TankParamsList.GetTank(3).Name, TankParamsList.GetTank(99).Name));
        Assert.Equal("Wasp", TankParamsList.GetTankByStrenght(45).Name);
        Assert.Equal(new[] { "Wasp", "Lynx" }, TankParamsList.GetTanksByStrenght(20, 50).Select(t => t.Name));
        Assert.Equal(35f, TankParamsList.GetMaxTankStrenght(0));
        Assert.Equal("Speed", TankParamsList.GetTankStat(TankStat.StatType.Speed).Icon.name);
        // The technology list follows the order of the Technology.Type enum.
        Assert.Equal(Enum.GetNames(typeof(Technology.Type)), TechnologiesList.Instance.Technologies.Select(t => t.TechnoType.ToString()));
        // WeaponList.Init is called before the weapon-place lookup.
        WeaponList.Init();
        Assert.Equal(Weapon.WeaponPlace.Action, WeaponList.WeaponPlace(Weapon.WeaponType.Rocket));
        Assert.Equal(("Standard", 0f), (CamouflageList.Camouflages[0].Name, CamouflageList.Camouflages[0].Price.Value));
        Assert.Equal("Tutorial", CamouflageList.TutorialCamouflage.name);
        Assert.Equal(Decal.DecalPlace.Side, DecalsList.Decals[4].Place);
    }

    [Fact]
    public void RequirementsByLevelOrLeagueAndTheirTextInBothLanguages()
    {
        // A player at level 3 in league 0 meets a level-3 requirement but not a league-1
        // requirement.
        StaticData.PlayerParams = new PlayerParams { Level = 3, League = 0 };
        var level = new RequirementType { Type = RequirementType.ReqType.Level, Value = 3 };
        var league = new RequirementType { Type = RequirementType.ReqType.League, Value = 1 };
        Assert.Equal((true, false), (level.Avaible, league.Avaible));
        // A missing localisation key comes back unchanged as its own text.
        Assert.Equal(("3 level", "Silver", "no_such_key"), (level.ToString(), league.ToString(), Localizator.s("no_such_key")));
        Environment.SetEnvironmentVariable("TANKS_LANGUAGE", "Russian");
        try
        {
            Assert.Equal(("3 уровень", "Серебро", SystemLanguage.Russian), (level.ToString(), league.ToString(), Localizator.GetLanguage()));
        }
        finally
        {
            // Cleared in finally so later tests run in the default language even when the
            // assertion fails.
            Environment.SetEnvironmentVariable("TANKS_LANGUAGE", null);
        }
    }
}
