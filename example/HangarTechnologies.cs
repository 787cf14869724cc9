// The hangar's technology window (open TechnoWindow): a TechnoInfo row per technology with its stars, value and buttons,
// the list elements and the tank's parameter field, and the equipped popup. TechnoSteps/List does what the hangar script
// that filled the list (not in the sources) did: shows the list elements and the field for the first technology.
using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class HangarScene
{
    /// <summary>
    /// Builds three groups: five TechnoInfo rows, five hidden list elements each paired with a
    /// parameter row in the tank field, and the equipped popup. A TechnoSteps/List button then
    /// fills the elements and the field.
    /// </summary>
    static partial void BuildTechnologies(Transform canvas)
    {
        // The window uses the MoveRight hide side.
        var window = Ui.Screen<TechnoWindow>(canvas, ElementAnimator.HideSideType.MoveRight);
        Ui.Text("Title", window.transform, "Technologies");
        var list = Ui.Object("List", window.transform).transform;
        Ui.Serialized(window, "technoInfoParent", list);
        // Five rows, Techno0 to Techno4, go under List, which is also the window's
        // technoInfoParent.
        for (int i = 0; i < 5; i++) TechnoInfoRow("Techno" + i, list);
        Ui.Button("CloseButton", window.transform, "Close", window.Hide);

        // The static TechnoWindow is set before any element is made, so every element refers to
        // this one window.
        TechnoListElement.TechnoWindow = window;
        // The array is captured by the List button below, and its length of 5 also sets how many
        // Param rows the field gets.
        var elements = new TechnoListElement[5];
        var technoList = Ui.Object("TechnoList", window.transform).transform;
        var field = Ui.Add<TechnoTankParamField>("TankParams", window.transform);
        // The field is its own ElemsParent, so Param0 to Param4, made below as its children, are
        // its elements.
        Ui.Serialized(field, "ElemsParent", field.transform);
        for (int i = 0; i < elements.Length; i++)
        {
            // Each pass makes one list element and one parameter row. The element starts inactive
            // and appears only when the List button calls its Show.
            var element = elements[i] = Ui.Object("Element" + i, technoList, typeof(Image), typeof(Button), typeof(TechnoListElement)).GetComponent<TechnoListElement>();
            element.Name = Ui.Text("Name", element.transform, "");
            element.Icon = Ui.Add<Image>("Icon", element.transform);
            element.LevelIcon = Ui.Add<Image>("LevelIcon", element.transform);
            element.Warning = Ui.Object("Warning", element.transform, typeof(Image));
            element.GetComponent<Button>().onClick.AddListener(element.Click);
            // The listeners run in order: element.Click, then field.Show with that element's
            // Technology. element is declared inside the loop, so each lambda captures its own
            // element.
            element.GetComponent<Button>().onClick.AddListener(() => field.Show(element.Technology));
            element.gameObject.SetActive(false);

            var param = Ui.Add<TechnoTankParamElem>("Param" + i, field.transform);
            param.Name = Ui.Text("Name", param.transform, "");
            param.Value = Ui.Text("Value", param.transform, "");
            param.DeltaValue = Ui.Text("Delta", param.transform, "");
            param.Icon = Ui.Add<Image>("Icon", param.transform);
            param.FillGreen = Ui.Add<Image>("FillGreen", param.transform);
            param.FillOrange = Ui.Add<Image>("FillOrange", param.transform);
            // Fills are green when positive and orange (1, 0.5, 0) when negative; delta texts are
            // green or red.
            param.FillPositive = Color.green;
            param.FillNegative = new Color(1f, 0.5f, 0f);
            param.PositiveDeltaColor = Color.green;
            param.NegativeDeltaColor = Color.red;
        }

        var popup = Ui.Object("EquipedPopup", window.transform, typeof(Image), typeof(BasePopup), typeof(TechnoEquipedPopup)).GetComponent<TechnoEquipedPopup>();
        // The chained assignment gives the popup's BasePopup the Scale side for both showing and
        // hiding.
        popup.GetComponent<BasePopup>().ShowType = popup.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        popup.TankPartIcon = Ui.Add<Image>("TankPartIcon", popup.transform);
        popup.UpArrow = Ui.Object("UpArrow", popup.transform, typeof(Image), typeof(Animation)).GetComponent<Animation>();
        popup.StatName = Ui.Text("StatName", popup.transform, "");
        popup.StatValue = Ui.Text("StatValue", popup.transform, "");
        popup.StatDelta = Ui.Text("StatDelta", popup.transform, "");
        // StatDeltaAnimation is an Animation added to the StatDelta text's own object.
        popup.StatDeltaAnimation = popup.StatDelta.gameObject.AddComponent<Animation>();
        // The popup's stars come from the same Stars helper that the rows use.
        popup.Stars = Stars(popup.transform);
        Ui.Button("CloseButton", popup.transform, "OK", popup.Hide);
        // The popup starts inactive and is given to the window as EquipedPopup.
        popup.gameObject.SetActive(false);
        window.EquipedPopup = popup;

        // For each technology i, element i is shown with that technology and its entry looked up
        // by tank and technology ID. For example, TankID 2 and ID 7 use
        // StaticData.Technologies[2][7]. The field then shows the first technology.
        Ui.Button("List", Ui.Object("TechnoSteps", canvas).transform, null, () =>
        {
            var technologies = TechnologiesList.Instance.Technologies;
            for (int i = 0; i < technologies.Length; i++)
                elements[i].Show(technologies[i], StaticData.Technologies[StaticData.PlayerParams.TankID][technologies[i].ID]);
            field.Show(technologies[0]);
        });
    }

    /// <summary>
    /// Builds one 600×100 TechnoInfo row. A click anywhere on it calls ExpandClick, and its action
    /// buttons start hidden.
    /// </summary>
    private static void TechnoInfoRow(string name, Transform parent)
    {
        var row = Ui.Object(name, parent, typeof(Image), typeof(Button), typeof(TechnoInfo)).GetComponent<TechnoInfo>();
        ((RectTransform)row.transform).sizeDelta = new Vector2(600, 100);
        row.GetComponent<Button>().onClick.AddListener(row.ExpandClick);
        Ui.Serialized(row, "icon", Ui.Add<Image>("Icon", row.transform));
        Ui.Serialized(row, "name", Ui.Text("Name", row.transform, ""));
        var value = Ui.Text("Value", row.transform, "");
        // The Value text gets an Animation on its own object before it is passed as paramValue.
        value.gameObject.AddComponent<Animation>();
        Ui.Serialized(row, "paramValue", value);
        // bonusValue is a child of bonusArrow, so deactivating the arrow object also hides the
        // value.
        var bonusArrow = Ui.Object("BonusArrow", row.transform, typeof(Image));
        Ui.Serialized(row, "bonusArrow", bonusArrow);
        Ui.Serialized(row, "bonusValue", Ui.Text("BonusValue", bonusArrow.transform, ""));
        Ui.Serialized(row, "stars", Stars(row.transform));
        Ui.Serialized(row, "expandArrow", Ui.Object("ExpandArrow", row.transform, typeof(Image)));
        Ui.Serialized(row, "notification", Ui.Object("Notification", row.transform, typeof(Image)));
        Ui.Serialized(row, "notificationDelivered", Ui.Object("Delivered", row.transform, typeof(Image)));
        // The light object carries both Animation and AnimationWithDelay; only the latter is
        // passed as light.
        Ui.Serialized(row, "light", Ui.Object("Light", row.transform, typeof(Animation), typeof(AnimationWithDelay)).GetComponent<AnimationWithDelay>());
        Ui.Serialized(row, "timer", Ui.Object("Timer", row.transform, typeof(Image)));
        Ui.Serialized(row, "deliveryTimer", Ui.Text("DeliveryTimer", row.transform, ""));
        // Buy, Delivery, Equip and Lock all sit under Buttons, which is deactivated at the end, so
        // they are hidden and shown together.
        var buttons = Ui.Object("Buttons", row.transform);
        Ui.Serialized(row, "buttons", buttons);
        var buy = Ui.Button("BuyButton", buttons.transform, null, row.Buy);
        Ui.Serialized(row, "buyButton", buy.gameObject);
        Ui.Serialized(row, "buyPrice", Ui.Text("Price", buy.transform, ""));
        // The delivery button calls ArriveNow, and its Price text is passed as deliveryPrice.
        var delivery = Ui.Button("DeliveryButton", buttons.transform, null, row.ArriveNow);
        Ui.Serialized(row, "deliveryButton", delivery.gameObject);
        Ui.Serialized(row, "deliveryPrice", Ui.Text("Price", delivery.transform, ""));
        Ui.Serialized(row, "equipButton", Ui.Button("EquipButton", buttons.transform, "Equip", row.Equip).gameObject);
        var lockButton = Ui.Object("Lock", buttons.transform);
        Ui.Serialized(row, "lockButton", lockButton);
        Ui.Serialized(row, "lockIcon", Ui.Object("LockIcon", lockButton.transform, typeof(Image)));
        Ui.Serialized(row, "lockText", Ui.Text("LockText", lockButton.transform, ""));
        Ui.Serialized(row, "activeColor", new Color(1f, 0.8f, 0.3f));
        buttons.SetActive(false);
    }

    /// <summary>
    /// Makes a TechnoInfoStars that is its own starsParent, passes it five star sprites and adds
    /// five star slots.
    /// </summary>
    private static TechnoInfoStars Stars(Transform parent)
    {
        var stars = Ui.Add<TechnoInfoStars>("Stars", parent);
        Ui.Serialized(stars, "starsParent", stars.transform);
        foreach (var sprite in new[] { "White", "Black", "Bronze", "Silver", "Gold" })
            Ui.Serialized(stars, sprite.ToLower() + "Star", Resources.Load<Sprite>("Icons/Stars/" + sprite));
        // Each slot Star0 to Star4 is an Image with a child Star that has both an Image and an
        // Animation.
        for (int i = 0; i < 5; i++)
            Ui.Object("Star", Ui.Object("Star" + i, stars.transform, typeof(Image)).transform, typeof(Image), typeof(Animation));
        return stars;
    }

}
