// The hangar's camouflage and decal shop: the world light, the hangar tank with its skin, the tank's screen
// (TankShopWindow, whose CurrentTank it is) and the shop window with its tabs and element template.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class HangarScene
{
    /// <summary>
    /// Builds the shop in a fixed order, so the skin exists before the tank screen is handed it and
    /// the window exists before its tabs and buttons bind to it.
    /// </summary>
    static partial void BuildShop(Transform canvas)
    {
        // The world controller is given a newly created directional light as its Light.
        new GameObject("World").AddComponent<WorldController>().Light = new GameObject("Directional Light").AddComponent<Light>();

        // The one Material created here goes both onto the Body renderer and to the skin as
        // baseMaterial, so the two refer to the same object.
        var baseMaterial = new Material("Tank");
        var skin = new GameObject("HangarTank").AddComponent<TankSkinController>();
        var body = new GameObject("Body");
        body.transform.SetParent(skin.transform, false);
        body.AddComponent<Renderer>().sharedMaterial = baseMaterial;
        Ui.Serialized(skin, "baseMaterial", baseMaterial);
        // The default texture is loaded from the path Camouflages/Standard and passed to the skin
        // as defaultTexture.
        Ui.Serialized(skin, "defaultTexture", Resources.Load<Texture>("Camouflages/Standard"));

        // The tank screen uses the Alpha hide side, while the shop window below uses MoveBottom.
        var tankWindow = Ui.Screen<TankShopWindow>(canvas, ElementAnimator.HideSideType.Alpha);
        Ui.Text("Title", tankWindow.transform, "Tank");
        // The tank screen gets the hangar skin under the name tank.
        Ui.Serialized(tankWindow, "tank", skin);

        var window = Ui.Screen<CamouflagesShopWindow>(canvas, ElementAnimator.HideSideType.MoveBottom);
        var tabs = Ui.Object("Tabs", window.transform).transform;
        // The tabs differ only in label and index: Camouflage calls window.Show(0) and Decals
        // calls window.Show(1).
        ShopTab("CamouflageTab", tabs, "Camouflage", () => window.Show(0));
        ShopTab("DecalTab", tabs, "Decals", () => window.Show(1));
        var elements = Ui.Object("Elements", window.transform).transform;
        // One 200×150 element template; a click on it calls its own Select.
        var element = Ui.Object("Element", elements, typeof(Image), typeof(Button), typeof(CamouflagesShopElement)).GetComponent<CamouflagesShopElement>();
        ((RectTransform)element.transform).sizeDelta = new Vector2(200, 150);
        element.GetComponent<Button>().onClick.AddListener(element.Select);
        Ui.Serialized(element, "image", Ui.Add<RawImage>("Image", element.transform));
        // The selector image is made inside the element but is handed to the window as
        // elementSelector, not to the element.
        var selector = Ui.Add<Image>("Selector", element.transform);
        Ui.Serialized(element, "title", Ui.Text("Title", element.transform, ""));
        var lockShadow = Ui.Object("LockShadow", element.transform, typeof(Image));
        Ui.Serialized(element, "lockShadow", lockShadow);
        Ui.Serialized(element, "lockText", Ui.Text("LockText", lockShadow.transform, ""));
        Ui.Serialized(element, "lockText2", Ui.Text("LockText2", lockShadow.transform, ""));
        Ui.Serialized(element, "bottomShadeow", Ui.Object("BottomShadow", element.transform, typeof(Image)));
        // The buy button has no label of its own; its Price text and Icon are children that are
        // passed to the element as buyPrice and buyIcon.
        var buy = Ui.Button("BuyButton", element.transform, null, element.Buy);
        Ui.Serialized(element, "buyButton", buy.gameObject);
        Ui.Serialized(element, "buyPrice", Ui.Text("Price", buy.transform, ""));
        Ui.Serialized(element, "buyIcon", Ui.Add<Image>("Icon", buy.transform));
        Ui.Serialized(element, "installButton", Ui.Button("InstallButton", element.transform, "Install", element.Install).gameObject);
        // The window receives the element container, the selector and the tab container.
        Ui.Serialized(window, "elementsParent", elements);
        Ui.Serialized(window, "elementSelector", selector.transform);
        Ui.Serialized(window, "tabsParent", tabs);
        // Close goes through window.OnBackPressed, the same call as the back action.
        Ui.Button("CloseButton", window.transform, "Close", window.OnBackPressed);
    }

    /// <summary>
    /// Makes an Image object with an AnimatedButton and a label text. OnClick is set to a new
    /// UnityEvent before the listener is added, so the tab starts with this one listener.
    /// </summary>
    private static void ShopTab(string name, Transform parent, string label, UnityAction onClick)
    {
        var tab = Ui.Object(name, parent, typeof(Image)).AddComponent<AnimatedButton>();
        Ui.Text("Text", tab.transform, label);
        tab.OnClick = new UnityEvent();
        tab.OnClick.AddListener(onClick);
    }

}
