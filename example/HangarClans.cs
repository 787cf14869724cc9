// The hangar's clan window (open ClanWindow): tabs, lock message, search field, clan name field, join/leave button,
// the clan and member rows with the selection border; and the prefab of the create-clan popup.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class HangarScene
{
    static partial void BuildClans(Transform canvas)
    {
        Resources.RegisterPrefab("Prefab/CreateClanPopup", CreateClanPopupPrefab);

        var window = Ui.Screen<ClanWindow>(canvas, ElementAnimator.HideSideType.MoveRight);
        SetClanField(window, "clansTab", ClanButton("ClansTab", window.transform, "CLANS", () => window.Show(1)));
        SetClanField(window, "membersTab", ClanButton("MembersTab", window.transform, "MEMBERS", () => window.Show(2)));
        SetClanField(window, "createTab", ClanButton("CreateTab", window.transform, "CREATE", window.CreateClan));
        SetClanField(window, "message", Ui.Text("Message", window.transform, ""));
        SetClanField(window, "connectiongDots", Ui.Text("ConnectingDots", window.transform, "...").gameObject);

        var search = Ui.Add<ClanSearchField>("SearchField", window.transform);
        var input = Ui.Add<InputField>("InputField", search.transform);
        input.onValueChanged.AddListener(text => search.TextUpdate());
        SetClanField(search, "inputField", input);
        SetClanField(window, "searchField", search);

        var nameField = Ui.Add<ClanNameField>("ClanNameField", window.transform);
        SetClanField(nameField, "name", Ui.Text("Name", nameField.transform, ""));
        SetClanField(nameField, "score", Ui.Text("Score", nameField.transform, ""));
        SetClanField(window, "clanNameField", nameField);

        var joinField = Ui.Add<ClanJoinField>("ClanJoinField", window.transform);
        var joinButton = ClanButton("Button", joinField.transform, "", null);
        SetClanField(joinField, "button", joinButton);
        SetClanField(joinField, "buttonText", joinButton.GetComponentInChildren<Text>());
        SetClanField(window, "clanJoinField", joinField);

        SetClanField(window, "defaultFieldColor", Color.white);
        SetClanField(window, "selectedFieldColor", new Color(1f, 0.85f, 0.4f));

        var rows = Ui.Object("Rows", window.transform).transform;
        SetClanField(window, "rowsParent", rows);
        SetClanField(window, "selectBorder", Ui.Add<Image>("SelectBorder", rows).transform);

        var clanRow = Ui.Object("ClanRow", rows, typeof(Image), typeof(Button), typeof(ClanRow)).GetComponent<ClanRow>();
        clanRow.GetComponent<Button>().onClick.AddListener(clanRow.Click);
        foreach (var field in new[] { "place", "name", "members", "exp" })
            SetClanField(clanRow, field, Ui.Text(char.ToUpper(field[0]) + field.Substring(1), clanRow.transform, ""));

        var playerRow = Ui.Object("PlayerRow", rows, typeof(Image), typeof(LeaderboardPlayerWithButton)).GetComponent<LeaderboardPlayerWithButton>();
        foreach (var field in new[] { "place", "name", "score" })
            SetClanField(playerRow, field, Ui.Text(char.ToUpper(field[0]) + field.Substring(1), playerRow.transform, ""));
        var kick = Ui.Button("Button", playerRow.transform, "", playerRow.Click);
        SetClanField(playerRow, "button", kick.gameObject);
        SetClanField(playerRow, "buttonText", kick.GetComponentInChildren<Text>());
    }

    private static GameObject CreateClanPopupPrefab()
    {
        var root = Ui.Canvas("CreateClanPopup");
        var popup = root.gameObject.AddComponent<CreateClanPopup>();
        root.gameObject.AddComponent<BasePopup>().ShowType = root.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        Ui.Text("Title", root, "Create a clan");
        var input = Ui.Add<InputField>("InputField", root);
        input.onValueChanged.AddListener((UnityAction<string>)Delegate.CreateDelegate(typeof(UnityAction<string>), popup,
            typeof(HangarScene).GetMethod(nameof(ClanNameChanged), BindingFlags.NonPublic | BindingFlags.Static)));
        SetClanField(popup, "inputField", input);
        SetClanField(popup, "priceText", Ui.Text("Price", root, ""));
        SetClanField(popup, "createButton", ClanButton("CreateButton", root, "CREATE", popup.Create));
        Ui.Button("CloseButton", root, "Close", popup.Hide);
        return root.gameObject;
    }

    // The input field's call, bound to the popup as the editor binds it: a copy of the prefab calls its own popup.
    private static void ClanNameChanged(CreateClanPopup popup, string text)
    {
        popup.CheckInputLenght();
    }

    private static AnimatedButton ClanButton(string name, Transform parent, string label, UnityAction onClick)
    {
        var button = Ui.Object(name, parent, typeof(Image), typeof(AnimatedButton)).GetComponent<AnimatedButton>();
        Ui.Text("Text", button.transform, label);
        button.AutoGetImages = button.AutoGetText = true;
        button.PressedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
        button.OnClick = new UnityEvent();
        if (onClick != null) button.OnClick.AddListener(onClick);
        return button;
    }

    private static void SetClanField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
