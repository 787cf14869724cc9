/*
 * Drives the technology window of the hangar through host commands and checks what the scene
 * shows. Open gives each scenario a new data directory and a started host. It sets money,
 * crystals, the player's level and the technology levels stored at index 0, then opens the window.
 * Buy, Text, PopupTitle and Camera act on or read back scene objects by path. Dispose destroys the
 * window, so its refreshing cannot read the next test's player data.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Param = PlayerInfo.Param;

// The technology window, driven in-process through the host's hangar scene.
public class TechnologyTests : IDisposable
{
    /// <summary>
    /// A row index is appended to this path, so row 0 is ".../Techno0" and its children follow
    /// after a slash.
    /// </summary>
    private const string Row = "Canvas/TechnoWindow/List/Techno";

    // The open window would go on refreshing from whatever player data the next test sets up.
    public void Dispose()
    {
        UnityEngine.Object.Destroy(GameObject.Find("Canvas/TechnoWindow"));
    }

    /// <summary>
    /// With no technology levels given, all five start at 0. A second call within one test resets
    /// the host, the money and the delivery.
    /// </summary>
    private static void Open(float money, float crystals, int level, params int[] technologies)
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        HostRun.Start();
        PlayerInfo.Set(Param.Money, money);
        PlayerInfo.Set(Param.PremiumMoney, crystals);
        StaticData.PlayerParams.Level = level;
        StaticData.Technologies[0] = technologies.Length > 0 ? technologies : new int[5];
        Run("open TechnoWindow; wait 1");
    }

    private static void Run(string commands)
    {
        // Commands are separated by "; ". Host.Execute returns an empty string on success, so any
        // other reply fails the test.
        foreach (var command in commands.Split("; ")) Assert.Equal("", Host.Execute(command));
    }

    /// <summary>
    /// The row is clicked and the test waits a second so the buy button is shown before it is
    /// clicked.
    /// </summary>
    private static void Buy(int row) { Run("click " + Row + row + "; wait 1; click " + Row + row + "/Buttons/BuyButton"); }

    // The text at that path, or null when it isn't shown.
    private static string Text(string path) { return GameObject.Find(path)?.GetComponent<Text>().text; }

    /// <summary>
    /// Returns null when no popup window exists in the scene.
    /// </summary>
    private static string PopupTitle() { return UnityEngine.Object.FindObjectOfType<PopupWindow>()?.Title.text; }

    private static Vector3 Camera() { return UnityEngine.Object.FindObjectOfType<HungarCamera>().transform.position; }

    [Fact]
    public void OpeningListsTheTechnologiesWithStarsAndValuesAndMovesTheCamera()
    {
        Open(0, 0, 5, 2, 0, 0, 0, 0);
        // Opening the window moves the hangar camera to (5, 1, -10). Closing it returns the camera
        // to (0, 1, -10).
        Assert.Equal(new Vector3(5, 1, -10), Camera());
        Assert.Equal(new[] { "Armor", "Damage", "Speed", "Rate of fire", "Mobility" }, Enumerable.Range(0, 5).Select(i => Text(Row + i + "/Name")));
        Assert.Equal(new[] { "240", "333", "500", "500", "500" }, Enumerable.Range(0, 5).Select(i => Text(Row + i + "/Value")));
        // With armor at level 2, only the first two stars are shown. The missing ones come back as
        // null.
        Assert.Equal(new[] { "Bronze", "Bronze", null, null, null },
            Enumerable.Range(0, 5).Select(i => GameObject.Find(Row + "0/Stars/Star" + i + "/Star")?.GetComponent<Image>().sprite.name));
        Assert.Null(Text(Row + "0/BonusArrow/BonusValue"));

        Run("click " + Row + "0; wait 1");
        // The bonus arrow only appears once the row is selected. It shows the next level's value
        // and the price of the upgrade.
        Assert.Equal(("260", "2000"), (Text(Row + "0/BonusArrow/BonusValue"), Text(Row + "0/Buttons/BuyButton/Price")));
        Run("click Canvas/TechnoWindow/CloseButton; wait 1");
        Assert.Equal(new Vector3(0, 1, -10), Camera());
    }

    [Fact]
    public void BuyingTakesTheMoneyAndStartsTheDeliveryWhichCountsDown()
    {
        Open(2500, 0, 1);
        Buy(0);
        // The level-0 armor upgrade costs 500, so 2500 falls to 2000.
        Assert.Equal(2000, PlayerInfo.Get(Param.Money));
        Assert.Equal((0, 0), (StaticData.TechnologyDelivery.Key, StaticData.TechnologyDelivery.SecondValue));
        Assert.Equal("00:00:30", Text(Row + "0/DeliveryTimer"));
        Run("wait 10");
        // After 10 of 30 seconds, either 20 or 21 seconds remain, depending on frame rounding.
        Assert.Matches("00:00:(20|21)", Text(Row + "0/DeliveryTimer"));

        // Only one delivery may run at a time. A second purchase brings up the "Delivery" popup,
        // charges nothing and keeps the first delivery.
        Buy(1);
        Assert.Equal("Delivery", PopupTitle());
        Assert.Equal((2000f, 0), (PlayerInfo.Get(Param.Money), StaticData.TechnologyDelivery.Key));

        Open(499, 0, 1);
        // 499 is one short of the 500 price, so nothing is charged and no delivery starts.
        Buy(0);
        Assert.Equal("Not enough money", PopupTitle());
        Assert.Equal(499, PlayerInfo.Get(Param.Money));
        Assert.Null(StaticData.TechnologyDelivery);
    }

    [Fact]
    public void ADeliveredTechnologyIsEquippedWithThePopupAndCountsForTheUpgradeAchievement()
    {
        Open(500, 0, 5, 0, 3, 3, 3, 0);
        Buy(0);
        Run("wait 29");
        // At 29 seconds the 30-second delivery has not arrived yet. After 2 more seconds it has,
        // and the pending delivery is cleared.
        Assert.Null(GameObject.Find(Row + "0/Buttons/EquipButton"));
        Run("wait 2");
        Assert.NotNull(GameObject.Find(Row + "0/Delivered"));
        Assert.Null(StaticData.TechnologyDelivery);

        Run("click " + Row + "0/Buttons/EquipButton; wait 1");
        Assert.Equal(1, StaticData.Technologies[0][0]);
        Assert.Empty(StaticData.TechnologiesDelivered);
        const string popup = "Canvas/TechnoWindow/EquipedPopup/";
        Assert.Equal(("Armor", "+20"), (Text(popup + "StatName"), Text(popup + "StatDelta")));
        Run("wait 2");
        Assert.Equal("220", Text(popup + "StatValue"));
        // Equipping grants 5 crystals once. Calling UpgradesChanged again must not pay the reward
        // a second time.
        Assert.Equal(5, PlayerInfo.Get(Param.PremiumMoney));
        AchivmentsManager.UpgradesChanged();
        Assert.Equal(5, PlayerInfo.Get(Param.PremiumMoney));
    }

    [Fact]
    public void TheEquipPopupDrawsTheStarsOfTheTanksClassLikeTheRow()
    {
        Open(5000, 5, 20);
        StaticData.PlayerParams.TankID = 2;
        StaticData.Technologies[2] = new int[5];
        // The window is closed and reopened so it reads tank 2's technologies instead of those of
        // the tank it opened with.
        Run("click Canvas/TechnoWindow/CloseButton; wait 1; open TechnoWindow; wait 1");
        Buy(0);
        // The delivery button makes the delivery arrive at once, which opens the equip popup whose
        // stars are compared here.
        Run("click " + Row + "0/Buttons/DeliveryButton; wait 1");
        Func<string, string> sprite = path => GameObject.Find(path).GetComponent<Image>().sprite.name;
        Assert.Equal(sprite(Row + "0/Stars/Star4"), sprite("Canvas/TechnoWindow/EquipedPopup/Stars/Star4"));
    }

    [Fact]
    public void ArriveNowCostsCrystalsInProportionToTheTimeLeft()
    {
        Open(5000, 3, 5, 4, 0, 0, 0, 0);
        Buy(0);
        // The arrive-now price is 3 crystals with the whole delivery left and 2 after 900 seconds
        // have passed.
        Assert.Equal("3", Text(Row + "0/Buttons/DeliveryButton/Price"));
        Run("wait 900");
        Assert.Equal("2", Text(Row + "0/Buttons/DeliveryButton/Price"));
        Run("click " + Row + "0/Buttons/DeliveryButton; wait 1");
        // 3 - 2 leaves 1 crystal, and armor goes from level 4 to 5.
        Assert.Equal((1f, 5), (PlayerInfo.Get(Param.PremiumMoney), StaticData.Technologies[0][0]));
        Assert.Null(StaticData.TechnologyDelivery);
        Assert.Equal("+30", Text("Canvas/TechnoWindow/EquipedPopup/StatDelta"));

        Open(500, 0, 1);
        Buy(0);
        Run("click " + Row + "0/Buttons/DeliveryButton");
        // Without crystals the delivery cannot be sped up, so it stays pending.
        Assert.Equal("Not enough crystals", PopupTitle());
        Assert.NotNull(StaticData.TechnologyDelivery);
    }

    [Fact]
    public void AnUnmetRequirementShowsTheLockAndTheLastLevelShowsMaxLevel()
    {
        Open(10000, 0, 1, 1, 5, 0, 0, 0);
        Run("click " + Row + "0; wait 1");
        // At player level 1, armor level 1 needs player level 2 for its next step, so the lock
        // replaces the buy button. Damage is already at level 5, so its lock reads MAX LEVEL and
        // all five stars are shown.
        Assert.Equal("2 level", Text(Row + "0/Buttons/Lock/LockText"));
        Assert.Null(GameObject.Find(Row + "0/Buttons/BuyButton"));
        Run("click " + Row + "1; wait 1");
        Assert.Equal("MAX LEVEL", Text(Row + "1/Buttons/Lock/LockText"));
        Assert.Equal(5, Enumerable.Range(0, 5).Count(i => GameObject.Find(Row + "1/Stars/Star" + i + "/Star") != null));
    }

    [Fact]
    public void ListElementsAndTheParamFieldShowTheTechnologyAndTheStatsBeforeAndAfter()
    {
        Open(0, 0, 1, 1, 0, 0, 0, 0);
        Run("click Canvas/TechnoSteps/List; click Canvas/TechnoWindow/TechnoList/Element0; wait 1");
        const string list = "Canvas/TechnoWindow/TechnoList/Element", field = "Canvas/TechnoWindow/TankParams/Param";
        // A technology at level 0 shows no level icon, as the Engine element shows.
        Assert.Equal(("Armor", "Level1"), (Text(list + "0/Name"), GameObject.Find(list + "0/LevelIcon").GetComponent<Image>().sprite.name));
        Assert.Equal(("Engine", null), (Text(list + "2/Name"), GameObject.Find(list + "2/LevelIcon")));
        Assert.NotNull(GameObject.Find(Row + "0/Buttons"));

        var health = GameObject.Find(field + "2").GetComponent<TechnoTankParamElem>();
        Assert.Equal(("Armor", "220"), (health.Name.text, health.Value.text));
        Assert.Equal("+20", health.DeltaValue.text);
        Assert.Equal(Color.green, health.DeltaValue.color);
        // Armor 200 to 220: the orange bar, which shows the new value, is longer than the green
        // bar for the current one. A stat with no change, such as field 0, shows no delta.
        Assert.True(health.FillOrange.fillAmount > health.FillGreen.fillAmount);
        Assert.Null(GameObject.Find(field + "0/Delta"));

        // A lower second fraction turns the delta red. The green fill takes the smaller fraction,
        // and the orange fill keeps the larger one in the negative colour.
        health.Show("Speed", 0.5f, 0.25f, null);
        Assert.Equal(("-250", Color.red), (health.DeltaValue.text, health.DeltaValue.color));
        Assert.Equal((0.25f, 0.5f, health.FillNegative), (health.FillGreen.fillAmount, health.FillOrange.fillAmount, health.FillOrange.color));
    }
}
