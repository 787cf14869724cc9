// The hangar's level bar, experience counter, rate-us prompt, fuel indicator and fuel window; the level-up window prefab.
using UnityEngine;
using UnityEngine.UI;

public static partial class HangarScene
{
    static partial void BuildExperience(Transform canvas)
    {
        var bar = Ui.Object("LevelBar", canvas).transform;
        // The bar is an empty anchor at (-500, 320). The level fill and level text go under it,
        // while the head text, counter and stars go under ExperienceWindow.
        bar.localPosition = new Vector3(-500, 320, 0);
        var experience = Ui.Add<ExperienceWindow>("ExperienceWindow", canvas);
        experience.LevelFill = Ui.Add<Image>("LevelFill", bar);
        experience.LevelFill.color = new Color(0.3f, 0.8f, 0.3f);
        experience.LevelText = Ui.Text("LevelText", bar, "");
        experience.HeadText = Ui.Text("HeadText", experience.transform, "");
        experience.ExpCount = Ui.Text("ExpCount", experience.transform, "");
        // Five stars, all with the same sprite and all hidden at first.
        experience.Stars = new Transform[5];
        for (int i = 0; i < experience.Stars.Length; i++)
        {
            var star = Ui.Add<Image>("Star" + i, experience.transform);
            star.sprite = Resources.Load<Sprite>("Icons/Experience");
            star.gameObject.SetActive(false);
            experience.Stars[i] = star.transform;
        }

        var rateUs = Ui.Add<RateUsWindow>("RateUsWindow", canvas);
        // The store address goes into the window's private storeUrl field.
        Ui.Serialized(rateUs, "storeUrl", "https://play.google.com/store/apps/details?id=com.dordevel.tanks");
        Ui.Text("Title", rateUs.transform, "Rate us");
        Ui.Text("Message", rateUs.transform, "Do you like the game? Rate it in the store!");
        Ui.Button("RateButton", rateUs.transform, "Rate", rateUs.Rate);
        Ui.Button("LaterButton", rateUs.transform, "Later", rateUs.Hide);
        // The rate-us window starts inactive.
        rateUs.gameObject.SetActive(false);

        var fuelPosition = Ui.Object("FuelPosition", canvas).transform;
        // FuelPosition is an empty anchor at (500, 320), stored in the private fuelPosition field.
        fuelPosition.localPosition = new Vector3(500, 320, 0);
        var fuel = Ui.Object("Fuel", canvas, typeof(Image), typeof(Button), typeof(FuelController)).GetComponent<FuelController>();
        fuel.GetComponent<Button>().onClick.AddListener(fuel.ShowFuelWindow);
        var fuelFill = Ui.Add<Image>("FuelFill", fuel.transform);
        fuelFill.color = new Color(0.9f, 0.5f, 0.1f);
        var premFill = Ui.Add<Image>("PremFill", fuel.transform);
        premFill.color = new Color(1f, 0.85f, 0.2f);
        // The premium fill starts hidden.
        premFill.gameObject.SetActive(false);
        var fuelCenter = Ui.Add<Image>("FuelCenter", fuel.transform);
        fuelCenter.sprite = Resources.Load<Sprite>("Icons/Fuel");
        // The center icon takes the fuel fill's orange color.
        fuelCenter.color = fuelFill.color;
        Ui.Serialized(fuel, "fuelFill", fuelFill);
        Ui.Serialized(fuel, "premFill", premFill);
        // This field string is capitalised unlike the others and must match FuelController's field
        // exactly.
        Ui.Serialized(fuel, "FuelCenter", fuelCenter);
        Ui.Serialized(fuel, "fuelPosition", fuelPosition);

        var fuelWindow = Ui.Screen<FuelInfoWindow>(canvas, ElementAnimator.HideSideType.Scale);
        Ui.Text("Title", fuelWindow.transform, "Fuel");
        fuelWindow.FuelText = Ui.Text("FuelText", fuelWindow.transform, "");
        Ui.Text("NextFuel", fuelWindow.transform, "Next fuel in");
        fuelWindow.TimeText = Ui.Text("TimeText", fuelWindow.transform, "");
        Ui.Button("CloseButton", fuelWindow.transform, "Close", fuelWindow.Hide);
        // The fuel window starts inactive.
        fuelWindow.gameObject.SetActive(false);

        // Each call of this builder makes a new level window with its own 1280 by 720 canvas.
        Resources.RegisterPrefab("Prefab/Hungar/LevelWindow", () =>
        {
            var window = Ui.Object("LevelWindow", null, typeof(Canvas), typeof(CanvasScaler), typeof(LevelUpWindow)).GetComponent<LevelUpWindow>();
            ((RectTransform)window.transform).sizeDelta = new Vector2(1280, 720);
            window.ShowType = ElementAnimator.HideSideType.Scale;
            window.HideType = ElementAnimator.HideSideType.Scale;
            Ui.Text("Title", window.transform, "New level!");
            window.LevelText = Ui.Text("LevelText", window.transform, "");
            window.RewardIcon = Ui.Add<Image>("RewardIcon", window.transform);
            window.RewardText = Ui.Text("RewardText", window.transform, "");
            // The OK button calls Close.
            Ui.Button("CloseButton", window.transform, "OK", window.Close);
            return window.gameObject;
        });
    }
}
