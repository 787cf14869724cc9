/*
 * Drives the camouflage and decal shop in-process through the hangar scene. Open restarts the game
 * on a fresh folder, then sets level, money, bought items and equipment before opening the shop,
 * and returns the window. The remaining helpers read the shop's state: each element's state from
 * which of its children are active, the selected element from its Selector child, each tab's
 * interactability, and the textures set on the current tank's material. Every Run command must
 * print nothing.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The camouflage and decal shop, driven in-process through the host's hangar scene.
public class ShopTests
{
    private const string Shop = "Canvas/CamouflagesShopWindow/";

    /// <summary>
    /// Values are set after HostRun.Start so they land in the running game's data before the
    /// windows open. equip is written both to tank 0's equipment and to EquipedCards.
    /// </summary>
    private static CamouflagesShopWindow Open(int level, float money, int[] camouflages, int[] decals, int[] equip, bool decalTab = false)
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        HostRun.Start();
        StaticData.PlayerParams.Level = level;
        PlayerInfo.Set(PlayerInfo.Param.Money, money);
        StaticData.BoughtCamouflages.AddRange(camouflages);
        StaticData.BoughtDecals.AddRange(decals);
        StaticData.TanksEquipment[0] = equip;
        StaticData.PlayerParams.EquipedCards = equip.ToList();
        Run("open TankShopWindow", "wait 1", "open CamouflagesShopWindow", "wait 1");
        if (decalTab) Run("click " + Shop + "Tabs/DecalTab");
        return UnityEngine.Object.FindObjectOfType<CamouflagesShopWindow>();
    }

    private static void Run(params string[] commands)
    {
        foreach (var command in commands) Assert.Equal("", Host.Execute(command));
    }

    // By the GameObjects' names: a RectTransform's own name stays empty in the stand-in.
    private static Transform Find(Transform t, string path)
    {
        // Each path part is matched against direct children; First throws if a part is missing.
        foreach (var part in path.Split('/')) t = t.Cast<Transform>().First(c => c.gameObject.name == part);
        return t;
    }

    private static string State(Transform e)
    {
        // The checks run in a fixed order: a lock wins over install, and a hidden buy button with
        // no install means equipped.
        if (Find(e, "LockShadow").gameObject.activeSelf) return "lock " + Find(e, "LockShadow/LockText2").GetComponent<UnityEngine.UI.Text>().text;
        if (Find(e, "InstallButton").gameObject.activeSelf) return "install";
        if (!Find(e, "BuyButton").gameObject.activeSelf) return "equipped";
        return "buy " + Find(e, "BuyButton/Price").GetComponent<UnityEngine.UI.Text>().text + " " + Find(e, "BuyButton/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name;
    }

    private static string[] States(CamouflagesShopWindow window)
    {
        return Find(window.transform, "Elements").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(State).ToArray();
    }

    private static string Selected(CamouflagesShopWindow window)
    {
        // The selected element is the one holding a Selector child; this returns its preview
        // texture name.
        var element = Find(window.transform, "Elements").Cast<Transform>().First(t => t.Cast<Transform>().Any(c => c.gameObject.name == "Selector"));
        return Find(element, "Image").GetComponent<UnityEngine.UI.RawImage>().texture.name;
    }

    private static Texture Skin(string slot)
    {
        return TankShopWindow.CurrentTank.GetComponentInChildren<Renderer>().sharedMaterial.GetTexture(slot);
    }

    private static string[] Tabs(CamouflagesShopWindow window)
    {
        // The active tab is not interactable, so it is the one marked " off".
        return window.GetComponentsInChildren<AnimatedButton>().Select(t => t.gameObject.name + (t.interactable ? "" : " off")).ToArray();
    }

    [Fact]
    public void CamouflageTabListsBySortOrderWithTheEquippedSelected()
    {
        var window = Open(4, 0, new[] { 2 }, new int[0], new[] { 2, 0, 0 });
        // At level 4 the items needing levels 6 and 8 are locked. Camouflage 2 is bought and
        // equipped, so it shows "equipped" and is selected.
        Assert.Equal(new[] { "install", "buy 2000 Money", "equipped", "lock 6 level", "lock 8 level", "lock Gold" }, States(window));
        Assert.Equal("Desert", Selected(window));
        Assert.Equal(new[] { "CamouflageTab off", "DecalTab" }, Tabs(window));
    }

    [Fact]
    public void DecalTabShowsBothPlacesAndTabsSwitch()
    {
        var window = Open(5, 0, new int[0], new[] { 1, 4 }, new[] { 0, 1, 4 }, true);
        Assert.Equal(new[] { "equipped", "buy 2500 Money", "lock 10 level", "equipped", "lock 6 level", "lock Silver" }, States(window));
        Assert.Equal("Stripes", Selected(window));
        Assert.Equal(new[] { "CamouflageTab", "DecalTab off" }, Tabs(window));
        Run("click " + Shop + "Tabs/CamouflageTab");
        Assert.Equal(new[] { "CamouflageTab off", "DecalTab" }, Tabs(window));
        Assert.Equal("equipped", States(window)[0]);
    }

    [Fact]
    public void SelectingAnUnboughtCamouflagePreviewsItUntilTheWindowHides()
    {
        var window = Open(2, 0, new int[0], new int[0], new[] { 0, 0, 0 });
        // Selecting an item previews it on the tank without changing the saved equipment.
        Run("click " + Shop + "Elements/Element(Clone)");
        Assert.Equal(("Forest", "Forest"), (Skin("_CamoTex").name, Selected(window)));
        Assert.Equal(new[] { 0, 0, 0 }, StaticData.TanksEquipment[0]);
        // Hiding the window puts back the equipped Standard texture.
        Run("back", "wait 1");
        Assert.Equal("Standard", Skin("_CamoTex").name);
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void BuyingTakesThePriceInstallsAndSavesOrShowsNoMoney()
    {
        var window = Open(2, 2500, new int[0], new int[0], new[] { 0, 0, 0 });
        // 2500 - 2000 leaves 500. The bought camouflage is installed in slot 0 and saved, which
        // the reload confirms.
        Run("click " + Shop + "Elements/Element(Clone)/BuyButton");
        Assert.Equal(500f, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal((1, 1, "Forest"), (StaticData.TanksEquipment[0][0], StaticData.PlayerParams.EquipedCards[0], Skin("_CamoTex").name));
        Assert.Equal("equipped", States(window)[1]);
        StaticData.Load();
        Assert.Contains(1, StaticData.BoughtCamouflages);

        // The decal costs more than the 500 left, so a popup opens and money, bought decals and
        // slot 1 stay unchanged.
        Run("click " + Shop + "Tabs/DecalTab", "click " + Shop + "Elements/Element/BuyButton");
        var popup = UnityEngine.Object.FindObjectOfType<PopupWindow>();
        Assert.Equal(("Not enough money", true), (popup.Title.text, popup.gameObject.activeInHierarchy));
        Assert.Equal((500f, 0), (PlayerInfo.Get(PlayerInfo.Param.Money), StaticData.BoughtDecals.Count));
        Assert.Equal(0, StaticData.TanksEquipment[0][1]);
        Assert.Null(Skin("_Decal0Tex"));
    }

    [Fact]
    public void InstallingDecalsFillsTheirSlotsRefreshSetsEachTextureAndABattleKeepsThem()
    {
        Open(10, 0, new int[0], new[] { 2, 5 }, new[] { 0, 0, 0 }, true);
        // The two installs fill decal slots 1 and 2 in click order.
        Run("click " + Shop + "Elements/Element(Clone)/InstallButton", "click " + Shop + "Elements/Element(Clone)/InstallButton");
        Assert.Equal(new[] { 0, 2, 5 }, StaticData.PlayerParams.EquipedCards);
        Assert.Equal(("Skull", "Number"), (Skin("_Decal0Tex").name, Skin("_Decal1Tex").name));
        // Refresh applies any id array directly: -1 gives the Tutorial camouflage, and 0 in a
        // decal slot clears its texture.
        TankShopWindow.CurrentTank.Refresh(new[] { -1, 3, 6 });
        Assert.Equal(("Tutorial", "Eagle", "Flames"), (Skin("_CamoTex").name, Skin("_Decal0Tex").name, Skin("_Decal1Tex").name));
        TankShopWindow.CurrentTank.Refresh(new[] { 0, 0, 0 });
        Assert.Equal("Standard", Skin("_CamoTex").name);
        Assert.True(Skin("_Decal0Tex") == null && Skin("_Decal1Tex") == null);

        // A trip to battle and back leaves both saved equipment lists unchanged.
        Run("scene Battle", "wait 1", "scene Hangar", "wait 1");
        Assert.Equal(new[] { 0, 2, 5, 0, 2, 5 }, StaticData.PlayerParams.EquipedCards.Concat(StaticData.TanksEquipment[0]));
    }
}
