/*
 * Tests the widgets under Canvas/Widgets of the hangar scene, driven in process through the host
 * and the simulated engine loop. The constructor gives each test a fresh data directory and sends
 * console output to a StringWriter, so logged sounds can be counted. Dispose restores the console.
 * The short helpers look up scene objects by path. Click fails the test unless the host returns an
 * empty reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Canvas/Widgets of the hangar scene, driven in this process through the host.
public class WidgetTests : IDisposable
{
    private const string W = "Canvas/Widgets/";
    /// <summary>
    /// Field initializers run before the constructor, so the original Console.Out is saved before
    /// it is redirected.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    public WidgetTests()
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        Console.SetOut(log);
        HostRun.Start();
    }

    public void Dispose() { Console.SetOut(console); }

    private static T Get<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }
    private static string Text(string path) { return Get<Text>(path).text; }
    private static void Click(string path) { Assert.Equal("", Host.Click(path)); }
    private static bool Shown(string path) { return GameObject.Find(path) != null; }
    private static void Run(float seconds) { EngineLoop.Run(seconds); }

    [Fact]
    public void AnimatedButtonColoursSpineClickAndDisable()
    {
        var button = Get<AnimatedButton>(W + "AnimatedButton");
        var image = button.GetComponent<Image>();
        var spine = Get<SkeletonGraphic>(W + "AnimatedButton/Spine").AnimationState;
        var secondary = Ui.Add<Image>("Secondary", button.transform);
        button.ColoredImagesSecondary = new[] { secondary };
        // Calling the pointer handlers directly with null stands in for a touch.
        button.OnPointerDown(null);
        Run(0.1f);
        // A red channel between 0.61 and 0.99 after 0.1 seconds shows the colour fading towards
        // the pressed colour rather than jumping there.
        Assert.InRange(image.color.r, 0.61f, 0.99f);
        Run(0.2f);
        Assert.Equal(new[] { button.PressedColor, button.PressedColor }, new[] { image.color, Get<Text>(W + "AnimatedButton/Text").color });
        Assert.Equal("press", spine.GetCurrent(0).Animation.Name);
        button.OnPointerUp(null);
        Run(0.3f);
        Assert.Equal(Color.white, image.color);
        Assert.Equal("release", spine.GetCurrent(0).Animation.Name);
        Click(W + "AnimatedButton");
        Assert.Equal("Clicks: 1", Text(W + "Clicks"));
        // Splitting on the sound name gives 2 pieces for one occurrence, so exactly one click
        // sound was played.
        Assert.Equal(2, log.ToString().Split("Sound: Click").Length);

        // The switch disables the button: it turns grey along with its secondary image, and clicks
        // no longer count. Enabling it restores white at once, with no frame run.
        Click(W + "AnimatedButtonSwitch");
        Click(W + "AnimatedButton");
        Run(0.3f);
        Assert.Equal((Color.grey, Color.grey), (image.color, secondary.color));
        Assert.Equal("Clicks: 1", Text(W + "Clicks"));
        Click(W + "AnimatedButtonSwitch");
        Assert.Equal((Color.white, Color.white), (image.color, secondary.color));
    }

    [Fact]
    public void DropDownFillsOpensSelectsAndCloses()
    {
        var dropDown = Get<DropDown>(W + "DropDown");
        Assert.Equal("Medium", dropDown.MainText.text);
        // The fifth item is inactive from the start.
        Assert.False(dropDown.Scroll.transform.GetChild(4).gameObject.activeSelf);
        var events = new List<string>();
        dropDown.OnItemSelect.AddListener(i => events.Add("select " + i));
        dropDown.OnScrollOpen.AddListener(d => events.Add("open"));
        dropDown.OnScrollClose.AddListener(d => events.Add("close"));
        Click(W + "DropDown");
        Assert.Equal("High", Text("Canvas/DropDownList/Item2/Text"));
        Click("Canvas/DropDownList/Item0");
        Assert.Equal("Low", dropDown.MainText.text);
        // Selecting an item raises select, then close.
        Assert.Equal(new[] { "open", "select 0", "close" }, events);
        Assert.False(dropDown.Scroll.activeSelf);
        dropDown.Show();
        Assert.True(dropDown.Scroll.activeSelf);
        dropDown.Hide();
        Assert.False(dropDown.Scroll.activeSelf);
    }

    [Fact]
    public void WaitPopupHidesAfterItsDelayOrOnHideConnectingWindowShowsAndHides()
    {
        Click(W + "WaitPopupShow");
        var dots = new List<string>();
        // The dots text is sampled every 0.1 seconds for 2.7 seconds, and only changes are kept.
        // This shows a cycle of empty, one, two, three dots, then empty again.
        for (int i = 0; i < 27; i++)
        {
            Run(0.1f);
            var text = Text("WaitPopup(Clone)/MovingObject/Dots");
            if (dots.LastOrDefault() != text) dots.Add(text);
        }
        Assert.Equal(new[] { "", ".", "..", "...", "" }, dots);
        Run(1f);
        // The popup hides by itself after its delay. When WaitPopupHide is clicked, it is gone
        // within 0.7 seconds.
        Assert.False(Shown("WaitPopup(Clone)"));
        Click(W + "WaitPopupShow");
        Run(1f);
        Click(W + "WaitPopupHide");
        Run(0.7f);
        Assert.False(Shown("WaitPopup(Clone)"));

        ConnectingWindow.Show("Connecting");
        Run(0.7f);
        Assert.Equal("Connecting", Text("ConnectingWindow(Clone)/MovingObject/Message"));
        ConnectingWindow.Hide();
        Run(0.7f);
        Assert.False(Shown("ConnectingWindow(Clone)"));
    }

    [Fact]
    public void NameShrinksToMaxWidthNotBelowMinSizeAndMovesItsIcon()
    {
        var text = Get<Text>(W + "Name");
        Host.Execute("type " + W + "NameInput A very long commander name");
        Assert.Equal(23, text.fontSize);
        // The name has 26 characters and shrinks to font size 23, so the icon is at 26 * 23 * 0.5
        // / 2 + 20 = 169.5.
        Assert.Equal(26 * 23 * 0.5f / 2 + 20, GameObject.Find(W + "NameIcon").transform.localPosition.x);
        Host.Execute("type " + W + "NameInput " + new string('W', 60));
        // 60 wide letters would need a smaller font, but the size stops at its minimum of 12. The
        // short name "Bob" gets the full size of 30.
        Assert.Equal(12, text.fontSize);
        Host.Execute("type " + W + "NameInput Bob");
        Assert.Equal(30, text.fontSize);
    }

    [Fact]
    public void AutorizationErrorWindowRunsEachActionAfterTheHide()
    {
        var window = UnityEngine.Object.FindObjectOfType<AutorizationErrorWindow>(true);
        string done = "";
        foreach (var button in new[] { "AutorizationButton", "ContinueButton" })
        {
            window.Show(() => done += "agree ", () => done += "continue ");
            Run(1f);
            Click(W + "AutorizationErrorWindow/" + button);
            // The window is still shown right after the click and hidden a second later. Each
            // button runs its own callback exactly once, giving "agree continue ".
            Assert.True(window.gameObject.activeSelf);
            Run(1f);
            Assert.False(window.gameObject.activeSelf);
        }
        Assert.Equal("agree continue ", done);
    }

    [Fact]
    public void WindowControllerClosesByOrderAndPriority()
    {
        var controller = Get<WindowController>(W + "Windows");
        var w = controller.windows;
        Action showAll = () => { foreach (var i in new[] { 1, 2, 3 }) Click(W + "Windows/Show" + i); };
        showAll();
        Assert.True(controller.HasActive());
        // Both calls return true after closing one window each. Only the second window is left
        // open.
        Assert.True(controller.CloseLastPriority());
        Assert.True(controller.CloseLast());
        Assert.Equal(new[] { false, true, false }, w.Select(x => x.gameObject.activeSelf));
        showAll();
        // Closing priority 2 leaves only the first window open.
        controller.ClosePriority(2);
        Assert.Equal(new[] { true, false, false }, w.Select(x => x.Active));
        showAll();
        controller.CloseAll();
        Assert.False(controller.HasActive());
        // With nothing open, both close calls return false.
        Assert.False(controller.CloseLast() || controller.CloseLastPriority());
        // The lookup returns the first window of the given type, or null when none matches.
        Assert.Same(w[0], controller.GetWindowOfType(typeof(Window)));
        Assert.Null(controller.GetWindowOfType(typeof(PopupWindow)));
    }

    [Fact]
    public void LevelTimerCountsDownAndAnimationRepeatsWhileActive()
    {
        var timer = Get<LevelTimer>(W + "LevelTimer");
        int ended = 0;
        timer.StartTimer(65, () => ended++);
        Run(1.55f);
        // 65 - 1.55 leaves 63.45 seconds, shown as 1 minute and 3 seconds, without zero padding.
        Assert.Equal("1:3", timer.Minutes.text + ":" + timer.Seconds.text);
        Run(64f);
        // After 65.55 seconds the display is at 0:0 and the end callback has run once.
        Assert.Equal("0:0 1", timer.Minutes.text + ":" + timer.Seconds.text + " " + ended);

        var light = Get<AnimationWithDelay>(W + "AnimationWithDelay");
        var animation = light.GetComponent<Animation>();
        light.Show(2f);
        int played = animation.playCount;
        Run(1.9f);
        // Nothing plays during the first 1.9 seconds after Show(2f).
        Assert.Equal(played, animation.playCount);
        Run(2.5f);
        light.Hide();
        Run(5f);
        // Two plays happen before Hide. In the 5 seconds after Hide, none are added.
        Assert.Equal(played + 2, animation.playCount);
    }

    [Fact]
    public void PopupWindowOkAndQuestionRunTheirCallbacks()
    {
        const string P = "PopupWindow(Clone)/MovingObject/";
        Click(W + "OkPopup");
        Run(1f);
        Assert.Equal(new[] { "Popup", "A message", "OK" }, new[] { "Title", "Message", "OkButton/Text" }.Select(p => Text(P + p)));
        Assert.False(Shown(P + "CancelButton"));
        Click(P + "OkButton");
        Run(1f);
        // The OK popup has no cancel button and closes when OK is clicked.
        Assert.False(Shown(P + "OkButton"));

        string done = "";
        PopupWindow.Show("Q", "M", "Yes", "No", PopupWindow.PopupType.Question, () => done += "ok ", () => done += "cancel ");
        Run(1f);
        Assert.Equal("No", Text(P + "CancelButton/Text"));
        Click(P + "OkButton");
        Run(1f);
        // In a question popup, OK runs its callback but leaves the popup open. Cancel runs its
        // callback and closes it.
        Assert.True(Shown(P + "OkButton"));
        Click(P + "CancelButton");
        Run(1f);
        Assert.False(Shown(P + "OkButton"));
        PopupWindow.Show("T", "M", 1);
        // The numeric argument becomes the popup's Priority. HideStatic closes it without running
        // either callback.
        Assert.Equal(1, Get<PopupWindow>("PopupWindow(Clone)").Priority);
        PopupWindow.HideStatic();
        Run(1f);
        Assert.False(Shown(P + "OkButton"));
        Assert.Equal("ok cancel ", done);
    }
}
