// The hangar's camouflage and decal shop: the world light, the hangar tank with its skin, the tank's screen
// (TankShopWindow, whose CurrentTank it is) and the shop window with its tabs and element template.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class HangarScene
{
    static partial void BuildShop(Transform canvas)
    {
        new GameObject("World").AddComponent<WorldController>().Light = new GameObject("Directional Light").AddComponent<Light>();

        var baseMaterial = new Material("Tank");
        var skin = new GameObject("HangarTank").AddComponent<TankSkinController>();
        var body = new GameObject("Body");
        body.transform.SetParent(skin.transform, false);
        body.AddComponent<Renderer>().sharedMaterial = baseMaterial;
        SetShopField(skin, "baseMaterial", baseMaterial);
        SetShopField(skin, "defaultTexture", Resources.Load<Texture>("Camouflages/Standard"));

        var tankWindow = Ui.Screen<TankShopWindow>(canvas, ElementAnimator.HideSideType.Alpha);
        Ui.Text("Title", tankWindow.transform, "Tank");
        SetShopField(tankWindow, "tank", skin);

        var window = Ui.Screen<CamouflagesShopWindow>(canvas, ElementAnimator.HideSideType.MoveBottom);
        var tabs = Ui.Object("Tabs", window.transform).transform;
        ShopTab("CamouflageTab", tabs, "Camouflage", () => window.Show(0));
        ShopTab("DecalTab", tabs, "Decals", () => window.Show(1));
        var elements = Ui.Object("Elements", window.transform).transform;
        var element = Ui.Object("Element", elements, typeof(Image), typeof(Button), typeof(CamouflagesShopElement)).GetComponent<CamouflagesShopElement>();
        ((RectTransform)element.transform).sizeDelta = new Vector2(200, 150);
        element.GetComponent<Button>().onClick.AddListener(element.Select);
        SetShopField(element, "image", Ui.Add<RawImage>("Image", element.transform));
        var selector = Ui.Add<Image>("Selector", element.transform);
        SetShopField(element, "title", Ui.Text("Title", element.transform, ""));
        var lockShadow = Ui.Object("LockShadow", element.transform, typeof(Image));
        SetShopField(element, "lockShadow", lockShadow);
        SetShopField(element, "lockText", Ui.Text("LockText", lockShadow.transform, ""));
        SetShopField(element, "lockText2", Ui.Text("LockText2", lockShadow.transform, ""));
        SetShopField(element, "bottomShadeow", Ui.Object("BottomShadow", element.transform, typeof(Image)));
        var buy = Ui.Button("BuyButton", element.transform, null, element.Buy);
        SetShopField(element, "buyButton", buy.gameObject);
        SetShopField(element, "buyPrice", Ui.Text("Price", buy.transform, ""));
        SetShopField(element, "buyIcon", Ui.Add<Image>("Icon", buy.transform));
        SetShopField(element, "installButton", Ui.Button("InstallButton", element.transform, "Install", element.Install).gameObject);
        SetShopField(window, "elementsParent", elements);
        SetShopField(window, "elementSelector", selector.transform);
        SetShopField(window, "tabsParent", tabs);
        Ui.Button("CloseButton", window.transform, "Close", window.OnBackPressed);
    }

    private static void ShopTab(string name, Transform parent, string label, UnityAction onClick)
    {
        var tab = Ui.Object(name, parent, typeof(Image)).AddComponent<AnimatedButton>();
        Ui.Text("Text", tab.transform, label);
        tab.OnClick = new UnityEvent();
        tab.OnClick.AddListener(onClick);
    }

    private static void SetShopField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
