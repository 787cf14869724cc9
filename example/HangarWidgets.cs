// The hangar's widgets: buttons, a drop-down list, the small windows and the timers, under Canvas/Widgets,
// and the prefabs of the popups that the game loads.
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static partial class HangarScene
{
    /// <summary>
    /// Registers builders for three popup prefabs under their Resources paths, then builds demo
    /// widgets under Widgets. Each widget gets buttons or listeners that drive it and log its
    /// events.
    /// </summary>
    static partial void BuildWidgets(Transform canvas)
    {
        // A builder delegate is registered, not a built object. The two lambdas differ in
        // component type and text: WaitPopup gets "Please wait", and ConnectingWindow gets an
        // empty text that its Show call supplies.
        Resources.RegisterPrefab("Prefab/PopupWindow", WidgetPopupPrefab);
        Resources.RegisterPrefab("Prefab/WaitPopup", () => WidgetMessagePrefab<WaitPopup>("WaitPopup", "Please wait"));
        Resources.RegisterPrefab("Prefab/ConnectingWindow", () => WidgetMessagePrefab<ConnectingWindow>("ConnectingWindow", ""));

        var widgets = Ui.Object("Widgets", canvas).transform;

        var clicks = Ui.Text("Clicks", widgets, "Clicks: 0");
        // count is captured by the OnClick lambda and pre-incremented on each click, so the first
        // click shows "Clicks: 1".
        int count = 0;
        var animated = Ui.Object("AnimatedButton", widgets, typeof(Image), typeof(AnimatedButton)).GetComponent<AnimatedButton>();
        Ui.Text("Text", animated.transform, "Tap me");
        Ui.Add<SkeletonGraphic>("Spine", animated.transform).startingAnimation = "idle";
        // The chained assignment sets all four flags to true, including UseSpine for the press and
        // release animations named below.
        animated.AutoGetImages = animated.AutoGetText = animated.ReturnOnRelease = animated.UseSpine = true;
        animated.PressedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
        animated.ColorChangeSpeed = 0.2f;
        animated.PressSpineAnimationName = "press";
        animated.ReleaseSpineAnimationName = "release";
        animated.OnClick = new UnityEngine.Events.UnityEvent();
        animated.OnClick.AddListener(() => clicks.text = "Clicks: " + ++count);
        // Flips the button's interactable state on each press.
        Ui.Button("AnimatedButtonSwitch", widgets, "Enable/disable", () => animated.interactable = !animated.interactable);

        var dropDown = Ui.Object("DropDown", widgets, typeof(Image), typeof(Button), typeof(DropDown)).GetComponent<DropDown>();
        // A press on the drop-down calls its Show. The list gets four Toggle items as children of
        // the scroll object.
        dropDown.GetComponent<Button>().onClick.AddListener(dropDown.Show);
        dropDown.MainText = Ui.Text("Label", dropDown.transform, "");
        dropDown.Scroll = Ui.Object("DropDownList", dropDown.transform, typeof(ToggleGroup), typeof(ScrollRect));
        Ui.Add<Scrollbar>("Scrollbar", dropDown.Scroll.transform);
        for (int i = 0; i < 4; i++)
            Ui.Text("Text", Ui.Add<Toggle>("Item" + i, dropDown.Scroll.transform).transform, "");
        // Three options are set with index 1, which in this list is "Medium".
        dropDown.SetItems(new List<string> { "Low", "Medium", "High" }, 1);
        dropDown.OnItemSelect.AddListener(i => Debug.Log("DropDown: item " + i));
        dropDown.OnScrollOpen.AddListener(d => Debug.Log("DropDown: open"));
        dropDown.OnScrollClose.AddListener(d => Debug.Log("DropDown: closed"));

        // WaitPopup.Show is wrapped in a lambda, while Hide is bound directly.
        Ui.Button("WaitPopupShow", widgets, "Wait", () => WaitPopup.Show());
        Ui.Button("WaitPopupHide", widgets, "Stop waiting", WaitPopup.Hide);
        Ui.Button("ConnectingShow", widgets, "Connect", () => ConnectingWindow.Show("Connecting to the server"));
        Ui.Button("ConnectingHide", widgets, "Connected", ConnectingWindow.Hide);

        var name = Ui.Add<NameTextField>("Name", widgets);
        // A Text is added on the name's own object; FollowText later reads it as FollowedText.
        name.gameObject.AddComponent<Text>();
        // Size limits are 12 to 30, with a maximum width of 300; the icon follows the text at an
        // offset of 20.
        name.MinSize = 12;
        name.MaxSize = 30;
        name.MaxWidth = 300;
        name.AttachedFollowText = Ui.Object("NameIcon", widgets, typeof(Image), typeof(FollowText)).GetComponent<FollowText>();
        name.AttachedFollowText.FollowedText = name.GetComponent<Text>();
        name.AttachedFollowText.Offset = 20;
        name.text = "Player";
        // Each change in the input field is copied into name.text.
        Ui.Add<InputField>("NameInput", widgets).onValueChanged.AddListener(v => name.text = v);

        var autorization = Ui.Object("AutorizationErrorWindow", widgets, typeof(AutorizationErrorWindow), typeof(BasePopup)).GetComponent<AutorizationErrorWindow>();
        // The sign-in error popup scales in and out, and Init runs before any Show.
        autorization.GetComponent<BasePopup>().ShowType = autorization.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        Ui.Text("Message", autorization.transform, "Sign-in failed");
        Ui.Button("AutorizationButton", autorization.transform, "Sign in", autorization.Autorization);
        Ui.Button("ContinueButton", autorization.transform, "Continue", autorization.Continue);
        autorization.Init();
        Ui.Button("AutorizationErrorShow", widgets, "Sign-in error",
            () => autorization.Show(() => Debug.Log("Autorization: sign in"), () => Debug.Log("Autorization: continue")));

        // Three windows are put into the controller's array before Init. The buttons then close
        // the last one, all of them, those of priority 2, or the one the label calls lowest
        // priority.
        var controller = Ui.Add<WindowController>("Windows", widgets);
        controller.windows = new Window[3];
        for (int i = 0; i < 3; i++)
        {
            var window = Ui.Add<Window>("Window" + (i + 1), controller.transform);
            // Only the first window gets priority 1: i=0 gives 1, and i=1 and i=2 give 2.
            window.Priority = i == 0 ? 1 : 2;
            Ui.Text("Text", window.transform, "Window " + (i + 1) + ", priority " + window.Priority);
            controller.windows[i] = window;
            Ui.Button("Show" + (i + 1), controller.transform, "Show " + (i + 1), window.Show);
        }
        controller.Init();
        Ui.Button("CloseLast", controller.transform, "Close last", () => controller.CloseLast());
        Ui.Button("CloseAll", controller.transform, "Close all", controller.CloseAll);
        Ui.Button("ClosePriority2", controller.transform, "Close priority 2", () => controller.ClosePriority(2));
        Ui.Button("CloseLastPriority", controller.transform, "Close lowest priority", () => controller.CloseLastPriority());

        var timer = Ui.Add<LevelTimer>("LevelTimer", widgets);
        timer.Minutes = Ui.Text("Minutes", timer.transform, "0");
        timer.Seporate = Ui.Text("Seporate", timer.transform, ":");
        timer.Seconds = Ui.Text("Seconds", timer.transform, "0");
        // Starts the timer with 65 and a callback that logs when the timer calls back.
        Ui.Button("StartTimer", widgets, "Start timer", () => timer.StartTimer(65, () => Debug.Log("Widgets: time is up")));

        var light = Ui.Object("AnimationWithDelay", widgets, typeof(Image), typeof(Animation), typeof(AnimationWithDelay)).GetComponent<AnimationWithDelay>();
        // The light starts active, and its button flips Active.
        light.Active = true;
        Ui.Button("AnimationSwitch", widgets, "Light on/off", () => light.Active = !light.Active);

        Ui.Button("OkPopup", widgets, "Popup", () => PopupWindow.Show("Popup", "A message"));
        // In the question popup, yes logs and then calls HideStatic, while no only logs.
        Ui.Button("QuestionPopup", widgets, "Question", () => PopupWindow.Show("Question", "Are you sure?", "Yes", "No",
            PopupWindow.PopupType.Question, () => { Debug.Log("Popup: yes"); PopupWindow.HideStatic(); }, () => Debug.Log("Popup: no")));
    }

    /// <summary>
    /// Builds the PopupWindow prefab: a canvas root with PopupWindow and a Scale BasePopup, a title
    /// and message, and OK and Cancel buttons bound to Ok and Cancel.
    /// </summary>
    private static GameObject WidgetPopupPrefab()
    {
        var root = Ui.Canvas("PopupWindow");
        var popup = root.gameObject.AddComponent<PopupWindow>();
        root.gameObject.AddComponent<BasePopup>().ShowType = root.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        popup.Title = Ui.Text("Title", root, "");
        popup.Message = Ui.Text("Message", root, "");
        // The true argument lets GetComponentInChildren find the button's Text even on an inactive
        // child.
        popup.OkText = Ui.Button("OkButton", root, "", popup.Ok).GetComponentInChildren<Text>(true);
        var cancel = Ui.Button("CancelButton", root, "", popup.Cancel);
        popup.CancelText = cancel.GetComponentInChildren<Text>(true);
        popup.CancelButton = cancel.gameObject;
        return root.gameObject;
    }

    /// <summary>
    /// Builds a message prefab whose root carries T and a Scale BasePopup, plus a message text and
    /// a WaitingDots with its own Text, a delay of 0.5 and a count of 3.
    /// </summary>
    private static GameObject WidgetMessagePrefab<T>(string name, string text) where T : Component
    {
        var root = Ui.Canvas(name);
        var window = root.gameObject.AddComponent<T>();
        root.gameObject.AddComponent<BasePopup>().ShowType = root.GetComponent<BasePopup>().HideType = ElementAnimator.HideSideType.Scale;
        var message = Ui.Text("Message", root, text);
        // Only when T is ConnectingWindow is the message text passed to it as Message.
        if (window is ConnectingWindow connecting) connecting.Message = message;
        var dots = Ui.Add<WaitingDots>("Dots", root);
        dots.gameObject.AddComponent<Text>();
        Ui.Serialized(dots, "delay", 0.5f);
        Ui.Serialized(dots, "count", 3);
        return root.gameObject;
    }

}
