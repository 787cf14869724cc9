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
        // Registers the popup builder, then builds the ClanWindow. Its private fields are filled
        // through Ui.Serialized, so every field string must match ClanWindow's field names
        // exactly.
        Resources.RegisterPrefab("Prefab/CreateClanPopup", CreateClanPopupPrefab);

        var window = Ui.Screen<ClanWindow>(canvas, ElementAnimator.HideSideType.MoveRight);
        // The Clans tab calls Show(1), the Members tab Show(2), and the Create tab CreateClan.
        Ui.Serialized(window, "clansTab", ClanButton("ClansTab", window.transform, "CLANS", () => window.Show(1)));
        Ui.Serialized(window, "membersTab", ClanButton("MembersTab", window.transform, "MEMBERS", () => window.Show(2)));
        Ui.Serialized(window, "createTab", ClanButton("CreateTab", window.transform, "CREATE", window.CreateClan));
        Ui.Serialized(window, "message", Ui.Text("Message", window.transform, ""));
        // Serialized matches only the field string "connectiongDots"; the object's own name can
        // differ.
        Ui.Serialized(window, "connectiongDots", Ui.Text("ConnectingDots", window.transform, "...").gameObject);

        var search = Ui.Add<ClanSearchField>("SearchField", window.transform);
        var input = Ui.Add<InputField>("InputField", search.transform);
        // Every text change calls TextUpdate; the new text itself is not passed on.
        input.onValueChanged.AddListener(text => search.TextUpdate());
        Ui.Serialized(search, "inputField", input);
        Ui.Serialized(window, "searchField", search);

        var nameField = Ui.Add<ClanNameField>("ClanNameField", window.transform);
        Ui.Serialized(nameField, "name", Ui.Text("Name", nameField.transform, ""));
        Ui.Serialized(nameField, "score", Ui.Text("Score", nameField.transform, ""));
        Ui.Serialized(window, "clanNameField", nameField);

        var joinField = Ui.Add<ClanJoinField>("ClanJoinField", window.transform);
        // Empty label and no listener. The button's Text child is stored separately as buttonText.
        var joinButton = ClanButton("Button", joinField.transform, "", null);
        Ui.Serialized(joinField, "button", joinButton);
        Ui.Serialized(joinField, "buttonText", joinButton.GetComponentInChildren<Text>());
        Ui.Serialized(window, "clanJoinField", joinField);

        Ui.Serialized(window, "defaultFieldColor", Color.white);
        Ui.Serialized(window, "selectedFieldColor", new Color(1f, 0.85f, 0.4f));

        var rows = Ui.Object("Rows", window.transform).transform;
        Ui.Serialized(window, "rowsParent", rows);
        // The selection border is a child of Rows, beside the clan and player rows.
        Ui.Serialized(window, "selectBorder", Ui.Add<Image>("SelectBorder", rows).transform);

        var clanRow = Ui.Object("ClanRow", rows, typeof(Image), typeof(Button), typeof(ClanRow)).GetComponent<ClanRow>();
        clanRow.GetComponent<Button>().onClick.AddListener(clanRow.Click);
        foreach (var field in new[] { "place", "name", "members", "exp" })
            Ui.Serialized(clanRow, field, Ui.Text(char.ToUpper(field[0]) + field.Substring(1), clanRow.transform, ""));

        var playerRow = Ui.Object("PlayerRow", rows, typeof(Image), typeof(LeaderboardPlayerWithButton)).GetComponent<LeaderboardPlayerWithButton>();
        foreach (var field in new[] { "place", "name", "score" })
            Ui.Serialized(playerRow, field, Ui.Text(char.ToUpper(field[0]) + field.Substring(1), playerRow.transform, ""));
        var kick = Ui.Button("Button", playerRow.transform, "", playerRow.Click);
        // The kick button is stored as a GameObject, and its Text child as buttonText.
        Ui.Serialized(playerRow, "button", kick.gameObject);
        Ui.Serialized(playerRow, "buttonText", kick.GetComponentInChildren<Text>());
    }

    private static GameObject CreateClanPopupPrefab()
    {
        // The popup root is a Canvas made by Ui.Canvas, so it is 1280 by 720.
        var root = Ui.Canvas("CreateClanPopup");
        var popup = root.gameObject.AddComponent<CreateClanPopup>();
        // The left side runs first and adds the BasePopup. GetComponent on the right then finds
        // that same component, so both types are set on it.
        root.gameObject.AddComponent<BasePopup>().ShowType = root.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        Ui.Text("Title", root, "Create a clan");
        var input = Ui.Add<InputField>("InputField", root);
        // CreateDelegate binds the static ClanNameChanged to popup as its first argument. The
        // result is a UnityAction<string> whose target is this popup, and it is called with the
        // text as the second argument.
        input.onValueChanged.AddListener((UnityAction<string>)Delegate.CreateDelegate(typeof(UnityAction<string>), popup,
            typeof(HangarScene).GetMethod(nameof(ClanNameChanged), BindingFlags.NonPublic | BindingFlags.Static)));
        Ui.Serialized(popup, "inputField", input);
        Ui.Serialized(popup, "priceText", Ui.Text("Price", root, ""));
        Ui.Serialized(popup, "createButton", ClanButton("CreateButton", root, "CREATE", popup.Create));
        Ui.Button("CloseButton", root, "Close", popup.Hide);
        return root.gameObject;
    }

    // The input field's call, bound to the popup as the editor binds it: a copy of the prefab calls its own popup.
    private static void ClanNameChanged(CreateClanPopup popup, string text)
    {
        // Calls CheckInputLenght on the popup; the text argument is not used.
        popup.CheckInputLenght();
    }

    private static AnimatedButton ClanButton(string name, Transform parent, string label, UnityAction onClick)
    {
        var button = Ui.Object(name, parent, typeof(Image), typeof(AnimatedButton)).GetComponent<AnimatedButton>();
        Ui.Text("Text", button.transform, label);
        // AutoGetImages and AutoGetText are set on; pressing tints the button to 0.6 grey.
        button.AutoGetImages = button.AutoGetText = true;
        button.PressedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
        // OnClick gets a fresh UnityEvent, and a listener only when onClick is not null.
        button.OnClick = new UnityEvent();
        if (onClick != null) button.OnClick.AddListener(onClick);
        return button;
    }

}
